using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Base of the requests that report to a screen: StartedNetwork, then Success (or
    /// UnauthorisedRequest on 401, FailedNetwork on any other failure), then FinishedNetwork.
    /// Awaiting keeps the caller's context, so the callbacks run on the main thread.
    /// </summary>
    public abstract class HttpClientRequestBase<T>
    {
        protected readonly INetworkAndHttpClient<T> Caller;
        protected readonly HttpHelperModel HelperModel;
        protected readonly HttpClient Client;

        protected TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        protected HttpClientRequestBase(INetworkAndHttpClient<T> caller, HttpHelperModel helperModel, HttpClient client = null)
        {
            Caller = caller;
            HelperModel = helperModel;
            Client = client ?? caller?.GetHttpClient();
        }

        /// <summary>
        /// Sends the request and reports the outcome to the caller.
        /// </summary>
        protected async Task SendAsync(HttpMethod method, string url, object body = null)
        {
            Caller?.StartedNetwork();
            try
            {
                await RefreshAccessTokenService.RefreshExpiredAccessToken(Client, HelperModel);
                using var request = NetworkRequestHelper.CreateRequest(method, url, HelperModel, body);
                using var cancellation = new CancellationTokenSource(Timeout);
                using var response = await Client.SendAsync(request, cancellation.Token);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Caller?.UnauthorisedRequest(await response.Content.ReadAsStringAsync());
                }
                else if (response.IsSuccessStatusCode)
                {
                    await HandleSuccessAsync(response);
                }
                else
                {
                    Caller?.FailedNetwork(NetworkRequestHelper.CreateNetworkError(response.StatusCode, await response.Content.ReadAsStringAsync()));
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(SendAsync));
                Caller?.FailedNetwork(NetworkRequestHelper.CreateNetworkError(ex));
            }
            finally
            {
                Caller?.FinishedNetwork();
            }
        }

        /// <summary>
        /// By default the body is parsed as T and passed to Success; requests that answer
        /// otherwise (tokens, images) override this.
        /// </summary>
        protected virtual async Task HandleSuccessAsync(HttpResponseMessage response)
        {
            Caller?.Success(JsonHelper.Deserialize<T>(await response.Content.ReadAsStringAsync()));
        }
    }
}
