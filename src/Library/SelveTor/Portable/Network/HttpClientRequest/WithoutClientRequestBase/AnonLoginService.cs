using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    /// <summary>
    /// Fetches guest tokens. A device has a daily allowance of them; when it is used up the server
    /// answers E0007.
    /// </summary>
    public class AnonLoginService : ServiceBase
    {
        public AnonLoginService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        /// <summary>T is the kind of token (its scope), for example AnonTrackingModel.</summary>
        public Task<ApiResponse<AnonLoginResultModel>> StartRequest_GetTokenAsync<T>(string deviceId) where T : AnonLoginRequestModel, new()
        {
            return SendAsync<AnonLoginResultModel>(HttpMethod.Post, AnonUrl.GetTokenUrl(), new T { DeviceId = deviceId });
        }
    }
}
