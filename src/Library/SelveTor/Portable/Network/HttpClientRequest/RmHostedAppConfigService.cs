/*
 * Fetches the hosted config and keeps its own static last-success time, separate from the gateway
 * config's, while reusing that service's refresh interval. Callers check CanRefreshConfigSettings
 * before calling GetConfigSettings.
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
    /// The hosted config (home screen theme); fetched at most once per refresh interval.
    /// </summary>
    public class RmHostedAppConfigService : WithoutClientRequestBase.ServiceBase
    {
        /// <summary>
        /// Shared by every instance; starting at MinValue lets the first check pass.
        /// </summary>
        private static DateTime lastFetched = DateTime.MinValue;

        public RmHostedAppConfigService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public static bool CanRefreshConfigSettings() => DateTime.Now - lastFetched > LorviTraAppConfigService.RefreshInterval;

        public async Task<ApiResponse<RmHostedAppConfig>> GetConfigSettings()
        {
            var response = await SendAsync<RmHostedAppConfig>(HttpMethod.Get, BaseUrl.Page("config/v1/hosted"));
            // Only a success moves the time, so a failed fetch can be retried at once.
            if (response.IsSuccess)
            {
                lastFetched = DateTime.Now;
            }
            return response;
        }
    }
}
