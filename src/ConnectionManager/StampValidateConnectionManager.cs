/*
 * Sends a stamp barcode for validation after making sure an anonymous user holds a valid
 * StampValidateToken. StartRequestStampValidate wraps the request in an action. If a refresh is
 * needed, it parks that action in the inherited queuedTask and awaits RefreshTokenAsync; otherwise
 * the action runs at once. GetHelperModel is called inside the action, so the token it copies is
 * read only when the request actually starts.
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
    public class StampValidateConnectionManager : AnonConnectionManager
    {
        /// <summary>
        /// Read once from the keychain at construction and used as the client id for signed-in
        /// users.
        /// </summary>
        private string trackingClientId;

        public StampValidateConnectionManager(BaseActivity activity) : base(activity)
        {
            var keyChain = new KeyChainHelper();

            trackingClientId = keyChain.GetKeyChainValue("Tracking ClientId").Key;
        }

        public async Task StartRequestStampValidate(string stampBarcode, bool protectedJourney = false)
        {
            var localTask = new Action(() =>
            {
                new HttpClientRequestStampValidate(activity as INetworkAndHttpClient<StampValidateResponseApiModel>, GetHelperModel(protectedJourney)).StartRequestStampValidate(stampBarcode);
            });

            // Clears any action left over from an earlier call, so a stale request is not kept
            // behind this one.
            queuedTask = null;

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.StampValidateToken))
            {
                queuedTask = localTask;

                await RefreshTokenAsync(AnonTokenType.StampValidateToken);
            }
            else
            {
                localTask();
            }
        }

        private HttpHelperModel GetHelperModel(bool protectedJourney = false)
        {
            HttpHelperModel httpHelperModel;

            if (LoginTokenHelper.IsAnonymousUser)
            {
                // A protected journey switches to the protected anonymous client id and passes
                // true for the flag; otherwise it uses the plain anonymous id with false.
                httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, protectedJourney ? AnonProtectedClientId : AnonClientId, null, protectedJourney);
                var token = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.StampValidateToken);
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
