using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Base of the connection managers. A guest's request needs a guest token of its kind: when the
    /// stored one is missing or expired, the request waits in queuedTask while a new token is
    /// fetched. The activity hears the outcome as INetworkAndHttpClient&lt;AnonLoginResultModel&gt;
    /// and hands it back through RefreshToken_Success (store the token, run the request) or
    /// RefreshToken_Failed (drop the request).
    /// </summary>
    public class AnonConnectionManager
    {
        /// <summary>
        /// The kind of token a refresh reports to the screen, where the screen listens for another
        /// name than the one the request is checked against.
        /// </summary>
        private static readonly Dictionary<AnonTokenType, AnonTokenType> ReportedTokenType = new()
        {
            { AnonTokenType.SendersLogoToken, AnonTokenType.SenderLogo },
            { AnonTokenType.StampValidateToken, AnonTokenType.AnonUser }
        };

        protected BaseActivity activity;
        protected Action queuedTask;
        protected readonly string AnonClientId;
        protected readonly string AnonProtectedClientId;
        private AnonTokenType tokenToRefresh;

        public AnonConnectionManager(BaseActivity activity)
        {
            this.activity = activity;
            var keyChain = new KeyChainHelper();
            AnonClientId = keyChain.GetKeyChainValue("Anon Login").Key;
            AnonProtectedClientId = keyChain.GetKeyChainValue("Anon Protected Login").Key;
        }

        protected bool IsTokenValid(AnonTokenType tokenType)
        {
            var token = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), tokenType);
            return token != null && !string.IsNullOrEmpty(token.Value) && DateTime.Now < token.ExpirationTime;
        }

        /// <summary>
        /// Runs the request now, or after a guest's token of that kind has been refreshed.
        /// </summary>
        protected async Task RunAsync(AnonTokenType tokenType, Func<Task> request)
        {
            queuedTask = null;
            if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(tokenType))
            {
                queuedTask = () => _ = request();
                await RefreshTokenAsync(tokenType);
            }
            else
            {
                await request();
            }
        }

        /// <summary>
        /// A signed-in user's request goes with the client id, a guest's with the guest token of that kind.
        /// </summary>
        protected HttpHelperModel CreateHelperModel(string clientId, AnonTokenType tokenType)
        {
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                return BaseHelper.CreateHttpHelperModel(activity, clientId, null, false);
            }
            var httpHelperModel = BaseHelper.CreateHttpHelperModel(activity, AnonClientId, null, false);
            httpHelperModel.AccessToken = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), tokenType)?.Value;
            httpHelperModel.TokenType = "Bearer";
            httpHelperModel.IsInsideLoggedInArea = false;
            return httpHelperModel;
        }

        /// <summary>
        /// Fetches a guest token of the given kind and reports it to the activity. Only one refresh
        /// should run at a time, because the token is stored under the kind last asked for.
        /// </summary>
        protected async Task RefreshTokenAsync(AnonTokenType anonTokenType)
        {
            tokenToRefresh = anonTokenType;
            var client = activity as INetworkAndHttpClient<AnonLoginResultModel>;
            var reported = ReportedTokenType.TryGetValue(anonTokenType, out var name) ? name : anonTokenType;
            var service = new AnonLoginService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(activity, AnonClientId, null, false));
            client?.StartedNetwork();
            try
            {
                var response = await GetTokenAsync(service, anonTokenType, PreferencesHelper.GetInstallationId());
                if (response.IsSuccess && response.ResponseBody != null)
                {
                    response.ResponseBody.anonTokenType = reported;
                    client?.Success(response.ResponseBody);
                }
                else
                {
                    var error = NetworkRequestHelper.CreateNetworkError((System.Net.HttpStatusCode)response.HttpStatusCodeInt, response.ResponseContent);
                    error.anonTokenType = reported;
                    client?.FailedNetwork(error);
                }
            }
            catch (UnauthorisedException ex)
            {
                queuedTask = null;
                client?.UnauthorisedRequest(ex.Message);
            }
            finally
            {
                client?.FinishedNetwork();
            }
        }

        private static Task<ApiResponse<AnonLoginResultModel>> GetTokenAsync(AnonLoginService service, AnonTokenType anonTokenType, string deviceId)
        {
            switch (anonTokenType)
            {
                case AnonTokenType.AnonHmpoToken:
                    return service.StartRequest_GetTokenAsync<AnonHmpoModel>(deviceId);
                case AnonTokenType.SendersLogoToken:
                case AnonTokenType.SenderLogo:
                case AnonTokenType.AnonSenderLogoToken:
                    return service.StartRequest_GetTokenAsync<AnonSenderLogoModel>(deviceId);
                case AnonTokenType.StampValidateToken:
                case AnonTokenType.AnonStampValidateToken:
                case AnonTokenType.AnonUser:
                    return service.StartRequest_GetTokenAsync<AnonStampValidateModel>(deviceId);
                case AnonTokenType.Penny_Black:
                case AnonTokenType.AnonPennyBlackToken:
                case AnonTokenType.ArStampCountTimeDetailToken:
                    return service.StartRequest_GetTokenAsync<AnonPennyBlackModel>(deviceId);
                case AnonTokenType.AnonRedilieveryToken:
                    return service.StartRequest_GetTokenAsync<AnonRedeliveryModel>(deviceId);
                case AnonTokenType.AnonRedelieveryOptionsToken:
                    return service.StartRequest_GetTokenAsync<AnonRedeliveryOptionsModel>(deviceId);
                default:
                    return service.StartRequest_GetTokenAsync<AnonTrackingModel>(deviceId);
            }
        }

        /// <summary>
        /// Stores the new token with its expiry, then runs the request that waited for it, once.
        /// </summary>
        public void RefreshToken_Success(AnonLoginResultModel model)
        {
            var expiry = DateTime.Now.AddSeconds(model.ExpiresIn);
            LoginTokenHelper.AddAnonToken(new KeyChainHelper(), tokenToRefresh, model.AccessToken, expiry.ToString(CultureInfo.CurrentCulture));
            var task = queuedTask;
            queuedTask = null;
            task?.Invoke();
        }

        public void RefreshToken_Failed()
        {
            queuedTask = null;
        }
    }
}
