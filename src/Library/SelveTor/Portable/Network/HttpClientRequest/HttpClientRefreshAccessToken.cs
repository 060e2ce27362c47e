using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Swaps the stored refresh token for a new access token; the caller hears TokenRefreshed,
    /// TokenExpired (no refresh token) or UnauthorisedRequest (refused).
    /// </summary>
    public class HttpClientRefreshAccessToken<T> : HttpClientRequestBase<T>
    {
        public HttpClientRefreshAccessToken(INetworkAndHttpClient<T> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// Shares the refresh in flight with the requests that found the access token run out.
        /// </summary>
        public async Task StartRequestRefreshToken()
        {
            if (string.IsNullOrEmpty(HelperModel?.RefreshToken))
            {
                Caller.TokenExpired();
                return;
            }
            Caller.StartedNetwork();
            var response = await new RefreshAccessTokenService(Client, HelperModel).RefreshAccessToken(Caller.TokenRefreshed);
            if (response.HttpStatusCodeInt == 401)
            {
                Caller.UnauthorisedRequest(response.ErrorMessage);
            }
            Caller.FinishedNetwork();
        }
    }
}
