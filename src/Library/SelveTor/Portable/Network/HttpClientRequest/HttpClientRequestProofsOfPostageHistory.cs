/*
 * Lists the signed-in user's proof-of-posting entries, parsed as a List of entry models and handed
 * to the caller's Success, with the usual base callbacks around it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The items the signed-in user posted that have a proof-of-posting certificate.
    /// </summary>
    public class HttpClientRequestProofsOfPostageHistory : HttpClientRequestBase<List<ProofsOfPostageHistoryEntryModel>>
    {
        /// <summary>
        /// Unlike most of these requests, the HttpClient is passed in; when it is null, the base
        /// falls back to caller?.GetHttpClient().
        /// </summary>
        public HttpClientRequestProofsOfPostageHistory(INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>> caller, HttpHelperModel helperModel, HttpClient client) : base(caller, helperModel, client)
        {
        }

        public Task GetProofsOfPostageHistory()
        {
            return SendAsync(HttpMethod.Get, MyHistoryUrl.ProofsOfPostageHistory());
        }
    }
}
