/*
 * Fetches the gateway's app config and records when the last fetch succeeded, in a static time
 * shared by every instance. Callers check CanRefreshConfigSettings before calling
 * GetConfigSettings, because the fetch itself does not consult it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The gateway's app config; fetched at most once per refresh interval.
    /// </summary>
    public class LorviTraAppConfigService : WithoutClientRequestBase.ServiceBase
    {
        public static readonly TimeSpan RefreshInterval = TimeSpan.FromHours(1);

        /// <summary>
        /// Starts at MinValue so that the first check in a process allows a fetch.
        /// </summary>
        private static DateTime lastFetched = DateTime.MinValue;

        public LorviTraAppConfigService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        /// <summary>
        /// The comparison is strictly greater: after a success at 10:00, a check at 11:00 still
        /// says no and one at 11:00:01 says yes.
        /// </summary>
        public static bool CanRefreshConfigSettings() => DateTime.Now - lastFetched > RefreshInterval;

        public async Task<ApiResponse<LorviTraAppConfigModel>> GetConfigSettings(int platform, string sdkVersion, string appVersion)
        {
            var response = await SendAsync<LorviTraAppConfigModel>(HttpMethod.Get, BaseUrl.Page(
                $"config/v1/app?platform={platform}&sdk={Uri.EscapeDataString(sdkVersion ?? string.Empty)}&version={Uri.EscapeDataString(appVersion ?? string.Empty)}"));
            // A failed fetch leaves the time alone, so the next check still allows a retry.
            if (response.IsSuccess)
            {
                lastFetched = DateTime.Now;
            }
            return response;
        }
    }
}
