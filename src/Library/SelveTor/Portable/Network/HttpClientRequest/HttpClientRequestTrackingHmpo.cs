/*
 * Holds two independent GET requests for a passport application number. One fetches the number's
 * documents, using the postcode the server checks; the other only asks whether the number is
 * known. Each hands its address to the base class, which sends it and reports the parsed model to
 * that request's own caller.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>The documents of a passport application number; the server asks for its postcode.</summary>
    public class HttpClientRequestTrackingHmpo : HttpClientRequestBase<TrackingHmpoApiModel>
    {
        public HttpClientRequestTrackingHmpo(INetworkAndHttpClient<TrackingHmpoApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestHmpo(string panNumber, string postcode)
        {
            // Both values go only to the URL builder; neither is checked or trimmed here.
            return SendAsync(HttpMethod.Get, TrackingUrl.GetHmpoEvents(panNumber, postcode));
        }
    }

    /// <summary>Whether a passport application number is known; E1671 when it is not.</summary>
    public class HttpClientRequestHmpoValidatePan : HttpClientRequestBase<TrackingHmpoErrorModel>
    {
        public HttpClientRequestHmpoValidatePan(INetworkAndHttpClient<TrackingHmpoErrorModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestValidatePan(string panNumber)
        {
            // Takes no postcode, unlike the documents request.
            return SendAsync(HttpMethod.Get, TrackingUrl.GetHmpoValidate(panNumber));
        }
    }
}
