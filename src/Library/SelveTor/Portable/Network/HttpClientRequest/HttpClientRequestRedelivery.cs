using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The dates a card's item can be redelivered on, for its postcode and the date on the card.
    /// </summary>
    public class HttpClientRequestRedeliveryDates : HttpClientRequestBase<RedeliveryDatesModel>
    {
        public HttpClientRequestRedeliveryDates(INetworkAndHttpClient<RedeliveryDatesModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestDeliveryDates(string postcode, string dateOnCard) => SendAsync(HttpMethod.Get, RedeliveryUrl.GetDeliveryDates(postcode, dateOnCard));
    }

    /// <summary>
    /// Offices near a postcode, with their distance from it.
    /// </summary>
    public class HttpClientRequestRedeliveryOffices : HttpClientRequestBase<ServicesNearYouModel>
    {
        public HttpClientRequestRedeliveryOffices(INetworkAndHttpClient<ServicesNearYouModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestOffices(string postcode, bool deliveryOffices, bool postOffices) => SendAsync(HttpMethod.Get, RedeliveryUrl.GetOffices(postcode, deliveryOffices, postOffices));

        public Task StartRequestInflightOffices(string mailPieceId, string postcode, bool deliveryOffices, bool postOffices) =>
            SendAsync(HttpMethod.Get, RedeliveryUrl.GetInflightOffices(mailPieceId, postcode, deliveryOffices, postOffices));
    }

    /// <summary>
    /// Books a redelivery; the answer carries its case reference.
    /// </summary>
    public class HttpClientRequestRedeliverySchedule : HttpClientRequestBase<RedeliveryScheduleRequestModel>
    {
        public HttpClientRequestRedeliverySchedule(INetworkAndHttpClient<RedeliveryScheduleRequestModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestSchedule(RedeliveryScheduleRequestModel model) => SendAsync(HttpMethod.Post, RedeliveryUrl.GetBookings(), model);
    }

    /// <summary>
    /// Whether an item's delivery can still be changed.
    /// </summary>
    public class HttpClientRequestRedeliveryOptionsAvailability : HttpClientRequestBase<RedeliveryInflightOptionsAvailabilityModel>
    {
        public HttpClientRequestRedeliveryOptionsAvailability(INetworkAndHttpClient<RedeliveryInflightOptionsAvailabilityModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestAvailability(string mailPieceId) => SendAsync(HttpMethod.Get, RedeliveryUrl.GetOptionsAvailability(mailPieceId));
    }

    /// <summary>
    /// An item's delivery options; the postcode must be the item's.
    /// </summary>
    public class HttpClientRequestRedeliveryOptions : HttpClientRequestBase<RedeliveryInflightOptionsModel>
    {
        public HttpClientRequestRedeliveryOptions(INetworkAndHttpClient<RedeliveryInflightOptionsModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestOptions(string mailPieceId, string postcode) => SendAsync(HttpMethod.Get, RedeliveryUrl.GetOptions(mailPieceId, postcode));
    }

    /// <summary>
    /// Submits the option chosen for an item.
    /// </summary>
    public class HttpClientRequestRedeliveryOptionsSubmit : HttpClientRequestBase<RedeliveryInflightOptionsPostModel>
    {
        public HttpClientRequestRedeliveryOptionsSubmit(INetworkAndHttpClient<RedeliveryInflightOptionsPostModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestSubmit(string mailPieceId, RIOptionsPostRequest request) => SendAsync(HttpMethod.Post, RedeliveryUrl.PostOption(mailPieceId), request);
    }

    /// <summary>
    /// Whether a postcode is in the same area as the item's own.
    /// </summary>
    public class HttpClientRequestRedeliveryNeighbour : HttpClientRequestBase<RedeliveryInflightOptionsNeighbourModel>
    {
        public HttpClientRequestRedeliveryNeighbour(INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestNeighbour(string postcode, string neighbourPostcode) => SendAsync(HttpMethod.Get, RedeliveryUrl.GetNeighbour(postcode, neighbourPostcode));
    }
}
