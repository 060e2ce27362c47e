/*
 * Looks up nearby locations: every search input is given to ServicesNearYouUrl.Search to form a
 * GET address, and the base class sends it and reports a ServicesNearYouModel to the caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The locations near a postcode, or near a point when there is no postcode, nearest first.
    /// </summary>
    public class HttpClientRequestServicesNearYou : HttpClientRequestBase<ServicesNearYouModel>
    {
        public HttpClientRequestServicesNearYou(INetworkAndHttpClient<ServicesNearYouModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestOffices(string postcode, double latitude, double longitude, ServicesNearYouFilterModel filter, int offset)
        {
            // Latitude and longitude are passed even when a postcode is given. Which of them the
            // query uses, and how offset appears in it, is left to the URL builder.
            return SendAsync(HttpMethod.Get, ServicesNearYouUrl.Search(postcode, latitude, longitude, filter, offset));
        }
    }
}
