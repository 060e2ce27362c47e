using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The user's delivery preferences (safe place, accessibility needs) and the choices offered.
    /// </summary>
    public class DeliveryPreferenceService : ServiceBase
    {
        /// <summary>
        /// The server's code for a user who has set no preferences yet (sent with a 500).
        /// </summary>
        public const string NoPreferencesErrorCode = "E0000";

        public DeliveryPreferenceService(HttpClient client, HttpHelperModel helperModel, int timeoutSeconds = 30) : base(client, helperModel, timeoutSeconds)
        {
        }

        /// <summary>
        /// The saved preferences. "None set" stays a failed answer (500, E0000) but carries an
        /// empty list, so screens can offer every preference as not set. The renew flags and expiry
        /// dates are stored from the answer.
        /// </summary>
        public async Task<ApiResponse<DeliveryPreferenceTopModel>> GetDeliveryPreferenceAsync()
        {
            var response = await SendAsync<DeliveryPreferenceTopModel>(HttpMethod.Get, AccountUrl.Account("delivery-preferences"));
            if (!response.IsSuccess && response.ErrorCode == NoPreferencesErrorCode)
            {
                response.ResponseBody = new DeliveryPreferenceTopModel();
            }
            if (response.ResponseBody != null)
            {
                StoreRenewal(response.ResponseBody.DeliveryPreferenceModel);
            }
            return response;
        }

        public Task<ApiResponse<List<DeliveryPreferencesModel>>> GetDeliveryPreferencesAsync() =>
            SendAsync<List<DeliveryPreferencesModel>>(HttpMethod.Get, AccountUrl.Preferences("types"));

        /// <summary>
        /// The selections of a group, or null when they could not be fetched.
        /// </summary>
        public async Task<DeliveryPreferenceQueryModel> GetDeliveryPreferenceSelectionsAsync(DeliveryPreferenceType type) =>
            (await SendAsync<DeliveryPreferenceQueryModel>(HttpMethod.Get, AccountUrl.Preferences("selections?genus=" + type))).ResponseBody;

        public Task<ApiResponse<DeliveryPreferenceResponseModel>> CreateDeliveryPreferenceAsync(DeliveryPreferencePostTopModel model) =>
            SendAsync<DeliveryPreferenceResponseModel>(HttpMethod.Post, AccountUrl.Account("delivery-preferences"), model);

        public Task<ApiResponse<DeliveryPreferenceResponseModel>> UpdateDeliveryPreferenceAsync(DeliveryPreferencePutTopModel model) =>
            SendAsync<DeliveryPreferenceResponseModel>(HttpMethod.Put, AccountUrl.Account("delivery-preferences"), model);

        public Task<ApiResponse<DeliveryPreferenceResponseModel>> DeleteDeliveryPreferenceAsync(string id) =>
            SendAsync<DeliveryPreferenceResponseModel>(HttpMethod.Delete, AccountUrl.Account("delivery-preferences/" + Uri.EscapeDataString(id ?? string.Empty)));

        private static void StoreRenewal(List<DeliveryPreferenceModel> preferences)
        {
            var context = Android.App.Application.Context;
            var safeplace = preferences?.FirstOrDefault(DeliveryPreferenceHelper.IsSafeplacePreference);
            var accessibility = preferences?.Where(DeliveryPreferenceHelper.IsAccessibilityPreference).OrderBy(x => x.EndDate).FirstOrDefault();
            PreferencesHelper.SetDeliveryPreferenceSafeplaceRenewflag(context, DeliveryPreferenceHelper.IsDueForRenewal(safeplace?.EndDate, DateTime.Now));
            PreferencesHelper.SetDeliveryPreferenceSafeplaceExpiryTime(context, safeplace?.EndDate?.ToString("s"));
            PreferencesHelper.SetDeliveryPreferenceAccessibilityRenewflag(context, DeliveryPreferenceHelper.IsDueForRenewal(accessibility?.EndDate, DateTime.Now));
            PreferencesHelper.SetDeliveryPreferenceAccessibilityExpiryTime(context, accessibility?.EndDate?.ToString("s"));
        }
    }
}
