/*
 * Requests the customer service point local to the signed-in user; the outcome reaches the caller
 * through the base callbacks and ends with FinishedNetwork.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The customer service point nearest the signed-in user's address.
    /// </summary>
    public class HttpClientRequestLocalCustomerServicePoint : HttpClientRequestBase<CustomerServicePointModel>
    {
        public HttpClientRequestLocalCustomerServicePoint(INetworkAndHttpClient<CustomerServicePointModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task GetLocalCustomerServicePoint()
        {
            // The URL carries no address or postcode; the request gets only what
            // NetworkRequestHelper adds from HelperModel.
            return SendAsync(HttpMethod.Get, BaseUrl.Page("offices/v1/local"));
        }
    }
}
