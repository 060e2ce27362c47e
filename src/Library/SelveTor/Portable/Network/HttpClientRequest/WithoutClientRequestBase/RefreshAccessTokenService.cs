using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Shared.Encryption;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    public class RefreshAccessTokenService : ServiceBase
    {
        public static string RefreshUrl => BaseUrl.Page("account/v1/token/refresh");

        private static Task<ApiResponse<RefreshTokenResultModel>> refreshing;

        public RefreshAccessTokenService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        /// <summary>
        /// A new access token for the stored refresh token; on success it is handed to
        /// onRefreshed (which saves it) before the response is returned. A refused refresh token
        /// is a failed response, not an exception: the caller then treats the user as logged out.
        /// A refresh asked for while one is in flight waits for that one.
        /// </summary>
        public async Task<ApiResponse<RefreshTokenResultModel>> RefreshAccessToken(Action<RefreshTokenResultModel> onRefreshed)
        {
            if (string.IsNullOrEmpty(HelperModel?.RefreshToken))
            {
                return new ApiResponse<RefreshTokenResultModel>().SetFailResult("No refresh token");
            }
            ApiResponse<RefreshTokenResultModel> response;
            try
            {
                if (refreshing == null || refreshing.IsCompleted)
                {
                    refreshing = SendAsync<RefreshTokenResultModel>(HttpMethod.Post, RefreshUrl, new { HelperModel.RefreshToken });
                }
                response = await refreshing;
            }
            catch (UnauthorisedException e)
            {
                return new ApiResponse<RefreshTokenResultModel>().SetFailResult(e.Message, null, 401);
            }
            if (response.IsSuccess && response.ResponseBody != null)
            {
                onRefreshed?.Invoke(response.ResponseBody);
            }
            return response;
        }

        /// <summary>
        /// Before a request inside the logged-in area whose access token has run out: where the
        /// refresh token still holds, the token is refreshed once, saved as BaseTokenRefreshed saves
        /// it and put on the request. A refused refresh leaves the request as it was, so its 401
        /// logs the user out.
        /// </summary>
        public static async Task RefreshExpiredAccessToken(HttpClient client, HttpHelperModel model)
        {
            if (model?.IsInsideLoggedInArea == true && !TokenHelper.IsAccessTokenValid(model.AccessToken, model.AccessTokenDateTime, model.AccessTokenExpiresIn)
                && TokenHelper.ShouldRefreshAccessToken(model.RefreshToken, model.RefreshTokenDateTime, model.KeepMeLoggedIn))
            {
                await new RefreshAccessTokenService(client, model).RefreshAccessToken(refreshed =>
                {
                    LoginTokenHelper.SaveDetailsOnRefreshToken(new KeyChainHelper(), refreshed);
                    model.AccessToken = refreshed.AccessToken;
                    model.TokenType = refreshed.TokenType;
                });
            }
        }
    }
}
