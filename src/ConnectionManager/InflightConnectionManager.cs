/*
 * Sends the requests for changing an item's delivery, each to the activity as the listener of its
 * model type. Each public method wraps its request in a lambda and hands it to Start, which passes
 * it to the base RunAsync. RunAsync runs the request at once, or, for a guest whose token of that
 * kind is missing or expired, holds it until a refresh succeeds. GetHelperModel is called inside
 * each lambda, so the model is built when the request actually runs and carries any token stored
 * by that refresh.
 */
using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Connection manager for changing an item's delivery: whether it can be changed, its options,
    /// the option chosen, the neighbour postcode check, the offices to collect from, and the
    /// item's tracking when the options send the user there. Guests use their redelivery options
    /// token (tracking: their tracking token), fetched first when missing or expired.
    /// </summary>
    public class InflightConnectionManager : AnonConnectionManager
    {
        private readonly string redeliveryClientId;
        private readonly string trackingClientId;

        public InflightConnectionManager(BaseActivity activity) : base(activity)
        {
            // Both client ids are read once here; the model only uses them for signed-in users,
            // because guests go with the guest client id.
            var keyChain = new KeyChainHelper();
            redeliveryClientId = keyChain.GetKeyChainValue("Redelivery ClientId").Key;
            trackingClientId = keyChain.GetKeyChainValue("Tracking ClientId").Key;
        }

        public Task StartOptionsAvailabilityRequestAsync(string referenceNumber)
        {
            return Start(() => new HttpClientRequestRedeliveryOptionsAvailability(activity as INetworkAndHttpClient<RedeliveryInflightOptionsAvailabilityModel>, GetHelperModel()).StartRequestAvailability(referenceNumber));
        }

        public Task StartOptionsGetRequestAsync(string referenceNumber, string postcode)
        {
            return Start(() => new HttpClientRequestRedeliveryOptions(activity as INetworkAndHttpClient<RedeliveryInflightOptionsModel>, GetHelperModel()).StartRequestOptions(referenceNumber, postcode));
        }

        public Task StartOptionsSubmitRequestAsync(string mailPieceId, string postcode, RIOptionsPostOptionDetails optionDetails, RIOptionsPostAddress address, RIOptionsPostSafeplaceDetails safeplace)
        {
            // The body is built when the method is called, so a request that waits for a token
            // refresh still sends the values given here.
            var body = new RIOptionsPostRequest { Postcode = postcode, OptionDetails = optionDetails, Address = address, SafePlaceDetails = safeplace };
            return Start(() => new HttpClientRequestRedeliveryOptionsSubmit(activity as INetworkAndHttpClient<RedeliveryInflightOptionsPostModel>, GetHelperModel()).StartRequestSubmit(mailPieceId, body));
        }

        public Task StartNeighbourOptionRequestAsync(string postcode, string neighbourPostcode)
        {
            return Start(() => new HttpClientRequestRedeliveryNeighbour(activity as INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>, GetHelperModel()).StartRequestNeighbour(postcode, neighbourPostcode));
        }

        public Task StartOfficesRequestAsync(string mailPieceId, string postcode, bool deliveryOffices, bool postOffices)
        {
            return Start(() => new HttpClientRequestRedeliveryOffices(activity as INetworkAndHttpClient<ServicesNearYouModel>, GetHelperModel()).StartRequestInflightOffices(mailPieceId, postcode, deliveryOffices, postOffices));
        }

        public Task StartTrackingRequestAsync(string referenceNumber)
        {
            // TrackingEvents is passed twice, and the two must match: Start's value picks the
            // token that is checked and refreshed, and GetHelperModel's picks the token that is
            // sent. TrackingEvents falls to the default case of the base token fetch, so a guest
            // gets a tracking token here rather than a redelivery one.
            return Start(() => new HttpClientRequestTrackingEvents(activity as INetworkAndHttpClient<TrackingEventsApiModel>, GetHelperModel(AnonTokenType.TrackingEvents, trackingClientId)).StartRequestEvents(referenceNumber), AnonTokenType.TrackingEvents);
        }

        /// <summary>
        /// Every request except tracking relies on this default, the redelivery options token.
        /// </summary>
        private Task Start(Func<Task> request, AnonTokenType tokenType = AnonTokenType.AnonRedelieveryOptionsToken) => RunAsync(tokenType, request);

        /// <summary>
        /// A null clientId falls back to the redelivery client id, so only tracking has to name its
        /// own.
        /// </summary>
        private HttpHelperModel GetHelperModel(AnonTokenType tokenType = AnonTokenType.AnonRedelieveryOptionsToken, string clientId = null)
            => CreateHelperModel(clientId ?? redeliveryClientId, tokenType);
    }
}
