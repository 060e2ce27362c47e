using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.AddressSearch;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The address lookup: find rows by text (or within a grouped row's container), retrieve a
    /// row's full address, and ask whether a postcode is one we deliver to.
    /// </summary>
    public class AddressSearchService : ServiceBase
    {
        public AddressSearchService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<AddressItemsResponse>> FindAsync(string text, string container = null) =>
            SendAsync<AddressItemsResponse>(HttpMethod.Get, AccountUrl.Address($"find?text={Uri.EscapeDataString(text ?? string.Empty)}&container={Uri.EscapeDataString(container ?? string.Empty)}"));

        public Task<ApiResponse<AddressRetrieveResponse>> RetrieveAsync(string id) =>
            SendAsync<AddressRetrieveResponse>(HttpMethod.Get, AccountUrl.Address("retrieve?id=" + Uri.EscapeDataString(id ?? string.Empty)));

        public Task<ApiResponse<AddressServicedResponse>> IsServicedAsync(string postcode) =>
            SendAsync<AddressServicedResponse>(HttpMethod.Get, AccountUrl.Address("serviced?postcode=" + Uri.EscapeDataString(postcode ?? string.Empty)));
    }
}
