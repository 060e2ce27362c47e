using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The events of one item. A postcode, when given, is checked by the server before it shows a
    /// guest the proof of delivery; it limits the attempts.
    /// </summary>
    public class HttpClientRequestTrackingEvents : HttpClientRequestBase<TrackingEventsApiModel>
    {
        public HttpClientRequestTrackingEvents(INetworkAndHttpClient<TrackingEventsApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestEvents(string referenceNumber, string postcode = null)
        {
            return SendAsync(HttpMethod.Get, TrackingUrl.GetTrackingEvents(referenceNumber, postcode, HelperModel?.ProtectedJourney == true));
        }
    }
}
