/*
 * Starts tracking requests for events, signature images, safe-place images and HMPO events. Each
 * public method builds its request inside an action. When the user is anonymous and the
 * TrackingEvents token is invalid, the method stores that action in the inherited queuedTask and
 * awaits RefreshTokenAsync; otherwise the action runs at once. All four methods check and refresh
 * the same TrackingEvents token type. GetHelperModel runs only when an action runs, and it chooses
 * the client id and bearer token from the anonymous state and the protectedJourney flag.
 */
using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    public class TrackConnectionManager : AnonConnectionManager
    {
        /// <summary>
        /// Keychain tracking client id, cached at construction for signed-in requests.
        /// </summary>
        private string trackingClientId;

        public TrackConnectionManager(BaseActivity activity) : base(activity)
        {
            var keyChain = new KeyChainHelper();

            trackingClientId = keyChain.GetKeyChainValue("Tracking ClientId").Key;
        }

        /// <summary>
        /// postcode is passed through unchanged, so null reaches StartRequestEvents when it is
        /// omitted; protectedJourney selects the client id in GetHelperModel.
        /// </summary>
        public async Task StartTrackingRequestAsync(string referenceNumber, string postcode = null, bool protectedJourney = false)
        {
            var localTask = new Action(() =>
            {
                new HttpClientRequestTrackingEvents(activity as INetworkAndHttpClient<TrackingEventsApiModel>, GetHelperModel(protectedJourney)).StartRequestEvents(referenceNumber, postcode);
            });

            // Dropping any earlier queued action means only the most recent call on this manager
            // waits for a token refresh.
            queuedTask = null;

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.TrackingEvents))
            {
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.TrackingEvents);
            }
            else
            {
                localTask();
            }
        }

        public async Task StartTrackingSignatureRequestAsync(string referenceNumber, bool protectedJourney = false)
        {
            var localTask = new Action(() =>
            {
                new HttpClientRequestTrackingSignature(activity as INetworkAndHttpClient<TrackingSignatureApiModel>, GetHelperModel(protectedJourney)).StartRequestSignatureImage(referenceNumber, protectedJourney);
            });

            queuedTask = null;

            // Also uses the TrackingEvents token type, so a signature request shares the token
            // refreshed for event requests.
            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.TrackingEvents))
            {
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.TrackingEvents);
            }
            else
            {
                localTask();
            }
        }

        /// <summary>
        /// imageHref goes straight to StartRequestSafePlace; as in the other methods, a call made
        /// while a refresh is pending replaces the queued action.
        /// </summary>
        public async Task StartTrackingSafePlaceRequestAsync(string imageHref, bool protectedJourney = false)
        {
            var localTask = new Action(() =>
            {
                new HttpClientRequestTrackingSafePlace(activity as INetworkAndHttpClient<TrackingSafePlaceApiModel>, GetHelperModel(protectedJourney)).StartRequestSafePlace(imageHref, protectedJourney);
            });

            queuedTask = null;

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.TrackingEvents))
            {
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.TrackingEvents);
            }
            else
            {
                localTask();
            }
        }

        /// <summary>
        /// HMPO Events Request
        /// </summary>
        public async Task StartHmpoTrackingRequestAsync(string referenceNumber, string postcode = null, bool protectedJourney = false)
        {
            // Uses the same gating as the events request, but the action issues the HMPO request
            // with the reference number and the optional postcode.
            var localTask = new Action(() =>
            {
                new HttpClientRequestTrackingHmpo(activity as INetworkAndHttpClient<TrackingHmpoApiModel>, GetHelperModel(protectedJourney)).StartRequestHmpo(referenceNumber, postcode);
            });

            queuedTask = null;

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.TrackingEvents))
            {
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.TrackingEvents);
            }
            else
            {
                localTask();
            }
        }

        private HttpHelperModel GetHelperModel(bool protectedJourney = false)
        {
            HttpHelperModel httpHelperModel;
            
            // Compares the anonymous flag read through the fully qualified
            // Library.SelveTor.Shared.Encryption.LoginTokenHelper with the one the unqualified
            // name resolves to here. If they differ, a Sentry event is recorded, and the branch
            // below still follows the unqualified value.
            if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser != LoginTokenHelper.IsAnonymousUser)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "Mismatch Anon Android", null, true, true, null, null, "GetHelperModel");
            }
            if (LoginTokenHelper.IsAnonymousUser)
            {
                // For anonymous users, protectedJourney picks AnonProtectedClientId and is passed
                // on; signed-in users get trackingClientId with false.
                httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, protectedJourney ? AnonProtectedClientId : AnonClientId, null, protectedJourney);
                var token = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.TrackingEvents);
                httpHelperModel.AccessToken = token.Value;
                httpHelperModel.TokenType = "Bearer";
                httpHelperModel.IsInsideLoggedInArea = false;
            }
            else
            {
                httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, trackingClientId, null, false);
            }

            return httpHelperModel;
        }
    }
}
