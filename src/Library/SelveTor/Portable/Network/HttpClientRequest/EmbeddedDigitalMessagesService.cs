using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The video of an AR special stamp's embedded digital message, by its reference.
    /// </summary>
    public class EmbeddedDigitalMessagesService : ServiceBase
    {
        public EmbeddedDigitalMessagesService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        /// <summary>Throws UnauthorisedException when the caller may not see it (a guest whose views are used up).</summary>
        public Task<ApiResponse<EmbeddedDigitalMessagesResponse>> GetMediaAsync(int platformId, string referenceId)
        {
            return SendAsync<EmbeddedDigitalMessagesResponse>(HttpMethod.Get, PennyBlackUrl.GetEmbeddedMediaUrl(platformId, referenceId));
        }
    }
}
