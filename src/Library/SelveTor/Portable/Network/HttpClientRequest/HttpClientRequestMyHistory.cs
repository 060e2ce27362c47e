using System.Collections.Generic;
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
    /// received, one request at a time, and answers with every order received since the last
    /// reset (the page numbers are the last page's).
    /// </summary>
    public class HttpClientRequestMyHistory : HttpClientRequestBase<TransactionResponseModel>
    {
        private readonly List<Transaction> transactions = new List<Transaction>();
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

        /// <summary>
        /// Forgets the orders received; the next load asks for the first page, even while an
        /// earlier request is still out.
        /// </summary>
        public void Reset()
        {
            lastPage = 0;
            transactions.Clear();
            loading = false;
        }

        protected override async Task HandleSuccessAsync(HttpResponseMessage response)
        {
            var model = JsonHelper.Deserialize<TransactionResponseModel>(await response.Content.ReadAsStringAsync());
            if (model?.Transactions != null)
            {
                // A page asked for before a reset (or twice) is not added again.
                if (model.Page == lastPage + 1)
                {
                    lastPage = model.Page;
                    transactions.AddRange(model.Transactions);
                }
                model.Transactions = new List<Transaction>(transactions);
            }
            Caller?.Success(model);
        }
    }
}
