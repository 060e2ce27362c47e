using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The user's purchases, a page at a time: each load asks for the page after the last one
    /// received, one request at a time.
    /// </summary>
    public class HttpClientRequestMyHistory : HttpClientRequestBase<TransactionResponseModel>
    {
        private int lastPage;
        private bool loading;

        public HttpClientRequestMyHistory(INetworkAndHttpClient<TransactionResponseModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// reload: start again from the first page.
        /// </summary>
        public async Task LoadTransactionsAsync(bool reload)
        {
            if (reload)
            {
                Reset();
            }
            if (loading)
            {
                return;
            }
            loading = true;
            try
            {
                await SendAsync(HttpMethod.Get, MyHistoryUrl.Transactions(lastPage + 1));
            }
            finally
            {
                loading = false;
            }
        }

        public void Reset()
        {
            lastPage = 0;
        }

        protected override async Task HandleSuccessAsync(HttpResponseMessage response)
        {
            var model = JsonHelper.Deserialize<TransactionResponseModel>(await response.Content.ReadAsStringAsync());
            lastPage = model?.Page ?? lastPage;
            Caller?.Success(model);
        }
    }
}
