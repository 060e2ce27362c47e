using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    public class RefreshAccessTokenService : ServiceBase
    {
        public static string RefreshUrl => BaseUrl.Page("account/v1/token/refresh");

        public RefreshAccessTokenService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        /// <summary>
        /// A new access token for the stored refresh token; on success it is handed to
        /// onRefreshed (which saves it) before the response is returned. A refused refresh token
        /// is a failed response, not an exception: the caller then treats the user as logged out.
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
                response = await SendAsync<RefreshTokenResultModel>(HttpMethod.Post, RefreshUrl, new { HelperModel.RefreshToken });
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
    }
}
