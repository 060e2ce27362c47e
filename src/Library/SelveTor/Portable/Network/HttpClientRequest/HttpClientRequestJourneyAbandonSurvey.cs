/*
 * Posts why a booking journey was left, and returns the ServiceBase result to the awaiting caller
 * instead of reporting through callbacks.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Survey;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Sends why the user left a booking journey.
    /// </summary>
    public class HttpClientRequestJourneyAbandonSurvey : WithoutClientRequestBase.ServiceBase
    {
        /// <summary>
        /// This constructor takes the helper model before the client, the reverse of the
        /// ServiceBase constructor it calls.
        /// </summary>
        public HttpClientRequestJourneyAbandonSurvey(HttpHelperModel helperModel, HttpClient client) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<object>> SubmitSurveyResponseAsync(SurveyRequestModel model)
        {
            // Because the body type is object, callers check IsSuccess and the error fields rather
            // than read a typed answer.
            return SendAsync<object>(HttpMethod.Post, BaseUrl.Page("survey/v1/abandon"), model);
        }
    }
}
