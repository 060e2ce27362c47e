using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Connection manager for booking a redelivery from a card: dates, Post Offices and the
    /// booking. Guests send them with their redelivery token, fetched first when it is missing or
    /// expired; the activity hears each answer as INetworkAndHttpClient of its model.
    /// </summary>
    public class RedeliveryConnectionManager : AnonConnectionManager
    {
        private readonly string redeliveryClientId;

        public RedeliveryConnectionManager(BaseActivity activity) : base(activity)
        {
            redeliveryClientId = new KeyChainHelper().GetKeyChainValue("Redelivery ClientId").Key;
        }

        public Task StartRequestDeliveryDates(string postcode, string dateOnCard)
        {
            return Start(() => new HttpClientRequestRedeliveryDates(activity as INetworkAndHttpClient<RedeliveryDatesModel>, GetHelperModel()).StartRequestDeliveryDates(postcode, dateOnCard));
        }

        public Task StartRequestOffice(string postcode, bool deliveryOffices, bool postOffices)
        {
            return Start(() => new HttpClientRequestRedeliveryOffices(activity as INetworkAndHttpClient<ServicesNearYouModel>, GetHelperModel()).StartRequestOffices(postcode, deliveryOffices, postOffices));
        }

        public Task StartRequestSchedule(RedeliveryScheduleRequestModel model)
        {
            return Start(() => new HttpClientRequestRedeliverySchedule(activity as INetworkAndHttpClient<RedeliveryScheduleRequestModel>, GetHelperModel()).StartRequestSchedule(model));
        }

        /// <summary>
        /// Runs the request now, or after a guest's token has been refreshed.
        /// </summary>
        private async Task Start(Func<Task> request)
        {
            queuedTask = null;
            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.AnonRedilieveryToken))
            {
                queuedTask = () => _ = request();
                await RefreshTokenAsync(AnonTokenType.AnonRedilieveryToken);
            }
            else
            {
                await request();
            }
        }

        private HttpHelperModel GetHelperModel()
        {
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                return BaseHelper.CreateHttpHelperModel(activity, redeliveryClientId, null, false);
            }
            var httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, AnonClientId, null, false);
            httpHelperModel.AccessToken = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.AnonRedilieveryToken)?.Value;
            httpHelperModel.TokenType = "Bearer";
            httpHelperModel.IsInsideLoggedInArea = false;
            return httpHelperModel;
        }
    }
}
