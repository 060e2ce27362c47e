/*
 * Sends a passport application number check and reports its answer to the activity. A signed-in
 * user's check goes out at once with the tracking client id. A guest's check also goes out at once
 * while the stored HMPO token is still valid. Otherwise the check is held in queuedTask while
 * RefreshTokenAsync fetches a new token, and the base class's RefreshToken_Success runs it later.
 */
using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Connection manager for passport application numbers (PAN). Guests check them with their
    /// own HMPO token.
    /// </summary>
    public class HmpoConnectionManager : AnonConnectionManager
    {
        private readonly string trackingClientId;

        public HmpoConnectionManager(BaseActivity activity) : base(activity)
        {
            trackingClientId = new KeyChainHelper().GetKeyChainValue("Tracking ClientId").Key;
        }

        /// <summary>
        /// The activity hears the answer as INetworkAndHttpClient&lt;TrackingHmpoErrorModel&gt;.
        /// </summary>
        public async Task StartHmpoValidatePanNumbertAsync(string panNumber, bool protectedJourney = false)
        {
            // The helper model is built inside the action, so a check that waited for a refresh
            // reads the newly stored token, not the missing or expired one.
            var localTask = new Action(() =>
            {
                new HttpClientRequestHmpoValidatePan(activity as INetworkAndHttpClient<TrackingHmpoErrorModel>, GetHelperModel(protectedJourney)).StartRequestValidatePan(panNumber);
            });

            // Clears a request left by an earlier call, so a later refresh success cannot run a
            // stale check.
            queuedTask = null;

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.AnonHmpoToken))
            {
                // RefreshToken_Success invokes it once; RefreshToken_Failed or an unauthorised
                // refresh drops it unrun.
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.AnonHmpoToken);
            }
            else
            {
                localTask();
            }
        }

        private HttpHelperModel GetHelperModel(bool protectedJourney)
        {
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                return BaseHelper.CreateHttpHelperModel(activity, trackingClientId, null, false);
            }

            // On a protected journey a guest goes with the protected guest client id, and the flag
            // is passed on to the model as well.
            var httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, protectedJourney ? AnonProtectedClientId : AnonClientId, null, protectedJourney);
            httpHelperModel.AccessToken = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.AnonHmpoToken)?.Value;
            httpHelperModel.TokenType = "Bearer";
            httpHelperModel.IsInsideLoggedInArea = false;
            return httpHelperModel;
        }
    }
}
