using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The video of a barcoded stamp. "Not found" is an answer here, not a failure: the stamp has
    /// no video of its own and the body holds the default one, passed on with httpCode 404.
    /// </summary>
    public class HttpClientRequestPennyBlackMediaSearch : HttpClientRequestBase<PennyBlackMediaSearchModel>
    {
        public HttpClientRequestPennyBlackMediaSearch(INetworkAndHttpClient<PennyBlackMediaSearchModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public async Task StartMediaSearch(string barcode)
        {
            Caller?.StartedNetwork();
            try
            {
                using var request = NetworkRequestHelper.CreateRequest(HttpMethod.Get, PennyBlackUrl.GetMediaSearchUrl(barcode), HelperModel);
                using var cancellation = new CancellationTokenSource(Timeout);
                using var response = await Client.SendAsync(request, cancellation.Token);
                string content = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Caller?.UnauthorisedRequest(content);
                }
                else if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NotFound)
                {
                    var model = JsonHelper.Deserialize<PennyBlackMediaSearchModel>(content) ?? new PennyBlackMediaSearchModel();
                    model.httpCode = response.StatusCode;
                    Caller?.Success(model);
                }
                else
                {
                    Caller?.FailedNetwork(NetworkRequestHelper.CreateNetworkError(response.StatusCode, content));
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(StartMediaSearch));
                Caller?.FailedNetwork(NetworkRequestHelper.CreateNetworkError(ex));
            }
            finally
            {
                Caller?.FinishedNetwork();
            }
        }

        /// <summary>Puts the chosen video on the stamp; the answer is the stamp's video.</summary>
        public Task StartAddMedia(string barcode, string mediaId)
        {
            return SendAsync(HttpMethod.Put, PennyBlackUrl.GetStampMediaUrl(barcode), new { MediaId = mediaId });
        }
    }

    /// <summary>
    /// The library of videos a sender chooses from, with the default one marked.
    /// </summary>
    public class HttpClientRequestPennyBlackMedias : HttpClientRequestBase<PennyBlackMediasModel>
    {
        public HttpClientRequestPennyBlackMedias(INetworkAndHttpClient<PennyBlackMediasModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartMedias(string search)
        {
            return SendAsync(HttpMethod.Get, PennyBlackUrl.GetMediasUrl(search));
        }
    }
}
