using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Network.HelperNetwork
{
    /// <summary>
    /// Builds the app's requests and turns failed answers into errors, for both request styles.
    /// </summary>
    public static class NetworkRequestHelper
    {
        public const string ClientIdHeader = "x-ibm-client-id";
        public const string ClientSecretHeader = "x-ibm-client-secret";

        /// <summary>
        /// The error body the server sends with a failure.
        /// </summary>
        private class ErrorBody
        {
            public string ErrorCode { get; set; }

            public string Title { get; set; }

            public string Message { get; set; }
        }

        /// <summary>
        /// A JSON request: client id and secret headers only when set, and the access token
        /// (default scheme "Bearer") when there is one: the user's, or a guest token a connection
        /// manager put on a guest's request.
        /// </summary>
        public static HttpRequestMessage CreateRequest(HttpMethod method, string url, HttpHelperModel model, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(model?.XIbmClientId))
            {
                request.Headers.Add(ClientIdHeader, model.XIbmClientId);
            }
            if (!string.IsNullOrEmpty(model?.XIbmClientSecret))
            {
                request.Headers.Add(ClientSecretHeader, model.XIbmClientSecret);
            }
            if (!string.IsNullOrEmpty(model?.AccessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(string.IsNullOrEmpty(model.TokenType) ? "Bearer" : model.TokenType, model.AccessToken);
            }
            if (body != null)
            {
                request.Content = new StringContent(body as string ?? JsonHelper.Serialize(body), Encoding.UTF8, "application/json");
            }
            return request;
        }

        /// <summary>
        /// True when the exception means the device could not reach the server.
        /// </summary>
        public static bool NetworkNoConnectionError(Exception ex)
        {
            return ex is HttpRequestException || ex is SocketException || ex is IOException || ex is WebException
                || (ex?.InnerException != null && NetworkNoConnectionError(ex.InnerException));
        }

        /// <summary>
        /// The error of an answer that is not a success: the server's code, title and message
        /// when its body has them, else a general message.
        /// </summary>
        public static NetworkError CreateNetworkError(HttpStatusCode status, string content)
        {
            ErrorBody body = null;
            try
            {
                body = string.IsNullOrWhiteSpace(content) ? null : JsonHelper.Deserialize<ErrorBody>(content);
            }
            catch (Exception)
            {
                // Not a JSON error body: the general message is used.
            }
            return new NetworkError
            {
                ErrorCode = body?.ErrorCode,
                Title = string.IsNullOrWhiteSpace(body?.Title) ? StringResource.oops : body.Title,
                Message = string.IsNullOrWhiteSpace(body?.Message) ? StringResource.something_went_wrong_please_ : body.Message,
                TealiumErrorCode = body?.ErrorCode ?? ((int)status).ToString(),
                statusCode = status,
                HttpStatusCode = (HttpStatusCodeType)(int)status
            };
        }

        /// <summary>
        /// The error of a request that got no answer: no connection, a timeout or a broken answer.
        /// </summary>
        public static NetworkError CreateNetworkError(Exception ex)
        {
            bool noConnection = NetworkNoConnectionError(ex) || ex is OperationCanceledException;
            return new NetworkError
            {
                Title = StringResource.oops,
                Message = noConnection ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_please_,
                TealiumErrorCode = ex.GetType().Name,
                HttpStatusCode = HttpStatusCodeType.None
            };
        }
    }
}
