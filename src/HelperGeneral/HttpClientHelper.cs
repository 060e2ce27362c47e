using System;
using System.Net.Http;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// The app's shared HTTP clients, both sending through the certificate-pinning handler.
    /// </summary>
    public static class HttpClientHelper
    {
        private const string BrowserUserAgent = "Mozilla/5.0 (Linux; Android) AppleWebKit/537.36 (KHTML, like Gecko) Mobile Safari/537.36";

        private static readonly Lazy<HttpClient> instance = new Lazy<HttpClient>(() => new HttpClient(HttpClientCertificatePinningHelper.GetMessageHandler()));

        private static readonly Lazy<HttpClient> impersonateBrowserInstance = new Lazy<HttpClient>(() =>
        {
            var client = new HttpClient(HttpClientCertificatePinningHelper.GetMessageHandler());
            client.DefaultRequestHeaders.UserAgent.ParseAdd(BrowserUserAgent);
            return client;
        });

        public static HttpClient Instance => instance.Value;

        /// <summary>
        /// For hosts that only answer web browsers: every request carries a browser user agent.
        /// </summary>
        public static HttpClient ImpersonateBrowserInstance => impersonateBrowserInstance.Value;
    }
}
