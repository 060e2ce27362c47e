using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Connection manager for booking a redelivery from a card: dates, Post Offices and the
    /// booking. Guests send them with their redelivery token, fetched first when it is missing or
    /// expired; the activity hears each answer as INetworkAndHttpClient of its model.
    /// </summary>
    public class RedeliveryConnectionManager : AnonConnectionManager
    {
        private readonly string redeliveryClientId;

        public RedeliveryConnectionManager(BaseActivity activity) : base(activity)
        {
            redeliveryClientId = new KeyChainHelper().GetKeyChainValue("Redelivery ClientId").Key;
        }

        public Task StartRequestDeliveryDates(string postcode, string dateOnCard)
        {
            return Start(() => new HttpClientRequestRedeliveryDates(activity as INetworkAndHttpClient<RedeliveryDatesModel>, GetHelperModel()).StartRequestDeliveryDates(postcode, dateOnCard));
        }

        public Task StartRequestOffice(string postcode, bool deliveryOffices, bool postOffices)
        {
            return Start(() => new HttpClientRequestRedeliveryOffices(activity as INetworkAndHttpClient<ServicesNearYouModel>, GetHelperModel()).StartRequestOffices(postcode, deliveryOffices, postOffices));
        }

        public Task StartRequestSchedule(RedeliveryScheduleRequestModel model)
        {
            return Start(() => new HttpClientRequestRedeliverySchedule(activity as INetworkAndHttpClient<RedeliveryScheduleRequestModel>, GetHelperModel()).StartRequestSchedule(model));
        }

        private Task Start(Func<Task> request) => RunAsync(AnonTokenType.AnonRedilieveryToken, request);

        private HttpHelperModel GetHelperModel() => CreateHelperModel(redeliveryClientId, AnonTokenType.AnonRedilieveryToken);
    }
}
