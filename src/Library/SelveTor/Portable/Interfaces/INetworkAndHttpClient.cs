using System.Net.Http;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Tealium;

namespace Library.SelveTor.Portable.Interfaces
{
    /// <summary>
    /// A screen that starts a request and hears how it went, on the main thread:
    /// StartedNetwork, then Success, FailedNetwork or UnauthorisedRequest (login and token
    /// requests report LoggedIn, TokenRefreshed or TokenExpired), then FinishedNetwork.
    /// </summary>
    public interface INetworkAndHttpClient<T>
    {
        void StartedNetwork();

        void FinishedNetwork();

        void Success(T model);

        void FailedNetwork(NetworkError model);

        void UnauthorisedRequest(string responseString = null);

        void TokenRefreshed(RefreshTokenResultModel model);

        void TokenExpired();

        void LoggedIn(LoginResultModel model);

        void UnvalidatedEmail();

        void VideoTokenExpired();

        HttpClient GetHttpClient();

        bool DoesDeviceHaveActiveNetwork();
    }
}
