using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The pages of the cookie consent dialog; the gateway's consent token goes with it when the
    /// app has one.
    /// </summary>
    public class HttpClientRequestConsentManager : HttpClientRequestBase<ConsentManagerModel>
    {
        private readonly string consentToken;

        public HttpClientRequestConsentManager(INetworkAndHttpClient<ConsentManagerModel> caller, HttpHelperModel helperModel, string consentToken) : base(caller, helperModel)
        {
            this.consentToken = consentToken;
        }

        public Task StartRequestConsentManager()
        {
            return SendAsync(HttpMethod.Get, BaseUrl.Page("consent/v1/pages" + (string.IsNullOrEmpty(consentToken) ? string.Empty : "?jwt=" + Uri.EscapeDataString(consentToken))));
        }
    }
}
