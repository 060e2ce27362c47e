using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>The signed-in user's tracked items: the latest ones, naming one, or deleting some.</summary>
    public class HttpClientRequestTrackingHistory : HttpClientRequestBase<TrackingHistoryApiModel>
    {
        public HttpClientRequestTrackingHistory(INetworkAndHttpClient<TrackingHistoryApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestHistory(int numberOfItems)
        {
            return SendAsync(HttpMethod.Get, TrackingUrl.GetHistory(numberOfItems));
        }

        /// <summary>Names the item in the user's list; an empty alias removes the name.</summary>
        public Task StartRequestAlias(string mailPieceId, string alias)
        {
            return SendAsync(HttpMethod.Put, TrackingUrl.GetAlias(mailPieceId), new { Alias = alias });
        }

        /// <summary>mailPieceIds: comma separated, as the answer's DeletedReferenceNumber.</summary>
        public Task StartRequestDelete(string mailPieceIds)
        {
            return SendAsync(HttpMethod.Delete, TrackingUrl.DeleteHistory(mailPieceIds));
        }
    }
}
