/*
 * Fetches the latest state of tracked items with one GET whose address carries a token from an
 * earlier history answer; the base class sends it and reports a TrackingSummaryApiModel.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>The latest state of the items a history answer's token names.</summary>
    public class HttpClientRequestTrackingSummary : HttpClientRequestBase<TrackingSummaryApiModel>
    {
        public HttpClientRequestTrackingSummary(INetworkAndHttpClient<TrackingSummaryApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestSummary(string jwt)
        {
            // The jwt is passed on as received; it is not parsed or checked here.
            return SendAsync(HttpMethod.Get, TrackingUrl.GetSummary(jwt));
        }
    }
}
