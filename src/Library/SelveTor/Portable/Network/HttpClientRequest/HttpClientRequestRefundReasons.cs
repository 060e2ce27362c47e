using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The reasons the user can give when asking for a refund of a shipment.
    /// </summary>
    public class HttpClientRequestRefundReasons : HttpClientRequestBase<RefundReasonsResponseModel>
    {
        public HttpClientRequestRefundReasons(INetworkAndHttpClient<RefundReasonsResponseModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task Get_Reasons()
        {
            return SendAsync(HttpMethod.Get, MyHistoryUrl.RefundReasons());
        }
    }
}
