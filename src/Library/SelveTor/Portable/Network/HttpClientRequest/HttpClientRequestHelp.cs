/*
 * Fetches customer service opening hours through the base request flow, which first refreshes an
 * expired access token and then passes the parsed HelpOpeningHourResponseModel to the caller's
 * Success.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The opening hours of customer service, with its holiday periods.
    /// </summary>
    public class HttpClientRequestHelp : HttpClientRequestBase<HelpOpeningHourResponseModel>
    {
        public HttpClientRequestHelp(INetworkAndHttpClient<HelpOpeningHourResponseModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task GetCustomerExperienceWorkingHours()
        {
            // A server that does not answer within the base's 30-second timeout cancels the send,
            // which is caught and reported as FailedNetwork.
            return SendAsync(HttpMethod.Get, BaseUrl.Page("help/v1/opening-hours"));
        }
    }
}
