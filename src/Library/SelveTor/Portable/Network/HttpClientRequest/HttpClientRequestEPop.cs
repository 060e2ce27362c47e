using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The proof-of-posting certificate of an item.
    /// </summary>
    public class HttpClientRequestEPop : HttpClientRequestBase<EpopModel>
    {
        public HttpClientRequestEPop(INetworkAndHttpClient<EpopModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// By tracking number, for an item whose posting was recorded at the counter.
        /// </summary>
        public Task StartRequestEpop(string trackingNumber)
        {
            return SendAsync(HttpMethod.Get, MyHistoryUrl.Epop(trackingNumber));
        }

        /// <summary>
        /// By indicia id, for an item posted without a counter record: the label's 2D barcode data
        /// identify the posting.
        /// </summary>
        public Task StartRequestEpopWithoutStoreFeeder(string indiciaId, string barcode2DData)
        {
            return SendAsync(HttpMethod.Post, MyHistoryUrl.Epop(indiciaId), new { Barcode2DData = barcode2DData });
        }
    }
}
