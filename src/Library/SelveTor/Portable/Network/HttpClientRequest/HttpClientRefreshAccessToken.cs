using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.Utils;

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

        public Task StartRequestRefreshToken()
        {
            if (string.IsNullOrEmpty(HelperModel?.RefreshToken))
            {
                Caller.TokenExpired();
                return Task.CompletedTask;
            }
            return SendAsync(HttpMethod.Post, RefreshAccessTokenService.RefreshUrl, new { HelperModel.RefreshToken });
        }

        protected override async Task HandleSuccessAsync(HttpResponseMessage response)
        {
            Caller.TokenRefreshed(JsonHelper.Deserialize<RefreshTokenResultModel>(await response.Content.ReadAsStringAsync()));
        }
    }
}
