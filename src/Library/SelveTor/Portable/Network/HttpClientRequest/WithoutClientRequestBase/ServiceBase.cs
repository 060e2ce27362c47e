/*
 * Sends one HTTP call for the awaited services and turns its outcome into an ApiResponse. Before
 * each call it may refresh an expired access token through RefreshAccessTokenService. It then
 * builds the request from the shared HelperModel, sends it under a per-call timeout and reads the
 * body. A 401 is thrown as UnauthorisedException, while other failures, including exceptions, come
 * back as a failed response. Listeners see Start, then Success or Failed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    /// <summary>
    /// Base of the services awaited by their callers: each call returns an ApiResponse, throws
    /// UnauthorisedException on 401 and reports its progress through OnApiStatusUpdate.
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// On a 401 this raises Failed and then the exception propagates, with no further report.
        /// </summary>
        public event EventHandler<ApiCallStatus> OnApiStatusUpdate;

        protected readonly HttpClient Client;
        protected readonly HttpHelperModel HelperModel;
        protected readonly TimeSpan Timeout;

        protected ServiceBase(HttpClient client, HttpHelperModel helperModel, int timeoutSeconds = 30)
        {
            Client = client;
            HelperModel = helperModel;
            Timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }

        protected void ReportStatus(ApiCallStatus status)
        {
            OnApiStatusUpdate?.Invoke(this, status);
        }

        protected async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string url, object body = null)
        {
            var result = new ApiResponse<T>();
            ReportStatus(ApiCallStatus.Start);
            try
            {
                // The refresh itself goes out as it is.
                if (!(this is RefreshAccessTokenService))
                {
                    // Runs before the request is built, so a token that the refresh writes into
                    // HelperModel goes on this request. The type check keeps the refresh's own
                    // send from triggering another refresh.
                    await RefreshAccessTokenService.RefreshExpiredAccessToken(Client, HelperModel);
                }
                using var request = NetworkRequestHelper.CreateRequest(method, url, HelperModel, body);
                // A timeout cancels the send; the resulting exception lands in the general catch
                // and becomes a failed response.
                using var cancellation = new CancellationTokenSource(Timeout);
                using var response = await Client.SendAsync(request, cancellation.Token);
                // The status is stored before the body is read, so if the read throws, the failed
                // result still carries it.
                result.HttpStatusCodeInt = (int)response.StatusCode;
                result.ResponseContent = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    ReportStatus(ApiCallStatus.Failed);
                    throw new UnauthorisedException(result.ResponseContent);
                }
                if (response.IsSuccessStatusCode)
                {
                    result.IsSuccess = true;
                    result.ResponseBody = JsonHelper.Deserialize<T>(result.ResponseContent);
                }
                else
                {
                    var error = NetworkRequestHelper.CreateNetworkError(response.StatusCode, result.ResponseContent);
                    result.SetFailResult(error.Message, error.ErrorCode, result.HttpStatusCodeInt);
                }
            }
            catch (UnauthorisedException)
            {
                // Rethrown so that the general catch below does not turn a 401 into a failed
                // response.
                throw;
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(SendAsync));
                result.SetFailResult(NetworkRequestHelper.CreateNetworkError(ex).Message, null, result.HttpStatusCodeInt);
            }
            ReportStatus(result.IsSuccess ? ApiCallStatus.Success : ApiCallStatus.Failed);
            return result;
        }
    }
}
