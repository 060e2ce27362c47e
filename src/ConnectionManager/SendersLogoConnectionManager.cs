/*
 * Builds request settings for a senders-logo call and gates it on the anonymous token.
 * StartTrackingSendersLogoRequestAsync stores an action in the inherited queuedTask. If the user
 * is anonymous and the SendersLogoToken is not valid, it awaits RefreshTokenAsync with that action
 * still queued; otherwise it runs the action at once and clears it.
 * CreateSendersLogoHttpHelperModel uses the anonymous client id with a bearer token from the
 * keychain, or the keychain's tracking client id for signed-in users.
 */
using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    public class SendersLogoConnectionManager : AnonConnectionManager
    {
        public SendersLogoConnectionManager(BaseActivity activity) : base(activity)
        {
        }

        public async Task StartTrackingSendersLogoRequestAsync()
        {
            queuedTask = () =>
            {
            };

            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.SendersLogoToken))
            {
                await RefreshTokenAsync(AnonTokenType.SendersLogoToken);
            }
            else
            {
                // Invoking and then clearing means a later reader of queuedTask will not run the
                // same action a second time.
                queuedTask?.Invoke();
                queuedTask = null;
            }
        }

        private HttpHelperModel CreateSendersLogoHttpHelperModel()
        {
            HttpHelperModel httpHelperModel;

            if (LoginTokenHelper.IsAnonymousUser)
            {
                httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, AnonClientId, null, false);
                var token = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.SendersLogoToken);
                httpHelperModel.AccessToken = token.Value;
                httpHelperModel.TokenType = "Bearer";
                httpHelperModel.IsInsideLoggedInArea = false;
            }
            else
            {
                httpHelperModel = CreateHttpHelperModel();
            }

            return httpHelperModel;
        }

        private HttpHelperModel CreateHttpHelperModel()
        {
            var keyChain = new KeyChainHelper();

            return BaseHelper.CreateHttpHelperModel(activity, keyChain.GetKeyChainValue("Tracking ClientId").Key, null, false);
        }
    }
}
