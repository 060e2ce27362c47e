using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Asks for the refund of a shipment with the reason chosen; a collection booked for it
    /// (collectionId, optional) is cancelled with it. The answer is the refund stored.
    /// </summary>
    public class HttpClientRequestShipmentRefund : HttpClientRequestBase<ShipmentRefund>
    {
        public HttpClientRequestShipmentRefund(INetworkAndHttpClient<ShipmentRefund> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestRefund(string shipmentIdentifier, string reasonCode, string collectionId)
        {
            return SendAsync(HttpMethod.Post, MyHistoryUrl.Refunds(), new { ShipmentIdentifier = shipmentIdentifier, ReasonCode = reasonCode, CollectionId = collectionId });
        }
    }
}
