/*
 * Fetches a hub's service messages for one app version with a single GET, which is handed to the
 * base class for sending and reporting.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    public class HttpClientRequestServiceMessage : HttpClientRequestBase<ServiceMessagesModel>
    {
        public HttpClientRequestServiceMessage(INetworkAndHttpClient<ServiceMessagesModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// The messages of a hub for this app version, with the app review settings.
        /// </summary>
        public Task StartAlertMessages(int hubId, string appVersion)
        {
            // A null appVersion is sent as an empty value, and EscapeDataString keeps spaces or
            // '&' from breaking the query: '5.2 beta' goes out as 5.2%20beta.
            return SendAsync(HttpMethod.Get, BaseUrl.Page($"servicemessages/v1/hubs/{hubId}/messages?appVersion={System.Uri.EscapeDataString(appVersion ?? string.Empty)}"));
        }
    }
}
