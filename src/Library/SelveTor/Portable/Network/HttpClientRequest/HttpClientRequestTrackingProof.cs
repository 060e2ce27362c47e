/*
 * Fetches two kinds of delivery proof, the recipient's signature and the safe-place photo, each as
 * a GET handed to the base class. Both take protectedJourney as an argument that defaults to
 * false, instead of reading HelperModel.ProtectedJourney as the stamp and event requests do.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>The recipient's signature of a delivered item.</summary>
    public class HttpClientRequestTrackingSignature : HttpClientRequestBase<TrackingSignatureApiModel>
    {
        public HttpClientRequestTrackingSignature(INetworkAndHttpClient<TrackingSignatureApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestSignatureImage(string referenceNumber, bool protectedJourney = false)
        {
            // A caller that omits the flag gets the unprotected address, even when its helper
            // model says the journey is protected.
            return SendAsync(HttpMethod.Get, TrackingUrl.GetSignature(referenceNumber, protectedJourney));
        }
    }

    /// <summary>The photo of the safe place, at the address the item's links give.</summary>
    public class HttpClientRequestTrackingSafePlace : HttpClientRequestBase<TrackingSafePlaceApiModel>
    {
        public HttpClientRequestTrackingSafePlace(INetworkAndHttpClient<TrackingSafePlaceApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestSafePlace(string imageHref, bool protectedJourney = false)
        {
            // imageHref is a link taken from the item's data, which GetLink turns into the address
            // to fetch.
            return SendAsync(HttpMethod.Get, TrackingUrl.GetLink(imageHref, protectedJourney));
        }
    }
}
