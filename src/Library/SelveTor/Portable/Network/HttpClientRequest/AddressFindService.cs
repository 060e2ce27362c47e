/*
 * Wraps the two address lookup calls as GET requests through ServiceBase.SendAsync, with paths
 * from RedeliveryUrl and answers typed as capture or address models.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.AddressFind;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Addresses by postcode: the rows found at a postcode (capture), then one row in full (retrieve).
    /// </summary>
    public class AddressFindService : ServiceBase
    {
        public AddressFindService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<AddressFindCaptureModel>> CaptureAsync(string postcode) => SendAsync<AddressFindCaptureModel>(HttpMethod.Get, RedeliveryUrl.GetAddressCapture(postcode));

        /// <summary>
        /// id comes from a captured row; it is escaped into the query, so a null id is sent empty.
        /// </summary>
        public Task<ApiResponse<AddressModel>> RetrieveAsync(string id) => SendAsync<AddressModel>(HttpMethod.Get, RedeliveryUrl.GetAddressRetrieve(id));
    }
}
