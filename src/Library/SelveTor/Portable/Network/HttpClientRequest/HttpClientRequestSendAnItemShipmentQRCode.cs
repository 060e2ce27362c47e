/*
 * Requests the QR codes of shipments: the id list becomes a GET address and the base class sends
 * it, reporting a SendAnItemShipmentQRCodeModel to the caller given to the constructor.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    public class HttpClientRequestSendAnItemShipmentQRCode : HttpClientRequestBase<SendAnItemShipmentQRCodeModel>
    {
        public HttpClientRequestSendAnItemShipmentQRCode(INetworkAndHttpClient<SendAnItemShipmentQRCodeModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// The QR codes of the shipments (ids separated by ';'), in the order asked.
        /// </summary>
        public Task StartShipmentQRCode(string shipmentIds)
        {
            // The id string goes to the URL builder untouched, so any ';' joining is the caller's
            // job.
            return SendAsync(HttpMethod.Get, MyHistoryUrl.ShipmentQRCodes(shipmentIds));
        }
    }
}
