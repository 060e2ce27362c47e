using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    /// <summary>
    /// Logs in with an email and password. A good login reports LoggedIn (the screen stores the
    /// tokens) then Success; an account whose email is not verified yet reports UnvalidatedEmail;
    /// a wrong password arrives as UnauthorisedRequest (401).
    /// </summary>
    public class HttpClientRequestLogin : HttpClientRequestBase<LoginResultModel>
    {
        private readonly string email;
        private readonly string password;

        public HttpClientRequestLogin(INetworkAndHttpClient<LoginResultModel> caller, HttpHelperModel helperModel, string email, string password)
            : base(caller, helperModel)
        {
            this.email = email;
            this.password = password;
        }

        public Task StartRequest() => SendAsync(HttpMethod.Post, AccountUrl.Login(), new { Email = email, Password = password });

        protected override async Task HandleSuccessAsync(HttpResponseMessage response)
        {
            var model = JsonHelper.Deserialize<LoginResultModel>(await response.Content.ReadAsStringAsync());
            if (model == null || !model.EmailVerified)
            {
                Caller?.UnvalidatedEmail();
                return;
            }
            Caller?.LoggedIn(model);
            Caller?.Success(model);
        }
    }
}
