/*
 * Cancels a consumer collection by its id with a POST that has no body, reporting to the caller
 * through the base class: StartedNetwork, then Success with the parsed answer, UnauthorisedRequest
 * on 401 or FailedNetwork otherwise, then FinishedNetwork.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService.ConsumerCollection;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    public class HttpClientRequestConsumerCollectionsCancel : HttpClientRequestBase<ConsumerCollectionsCancelResponseModel>
    {
        public HttpClientRequestConsumerCollectionsCancel(INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequest_CancelCollection(string collectionId)
        {
            // The collection id goes into the URL only; on success the base parses the body as
            // ConsumerCollectionsCancelResponseModel.
            return SendAsync(HttpMethod.Post, MyHistoryUrl.CancelCollection(collectionId));
        }
    }
}
