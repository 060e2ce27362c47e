/*
 * Requests the labels of shipments as one document: the id list becomes a GET address and the base
 * class sends it, with the outcome going to the caller given to the constructor as a
 * SendAnItemShipmentLabelModel.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    public class HttpClientRequestSendAnItemShipmentLabel : HttpClientRequestBase<SendAnItemShipmentLabelModel>
    {
        public HttpClientRequestSendAnItemShipmentLabel(INetworkAndHttpClient<SendAnItemShipmentLabelModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        /// <summary>
        /// The labels of the shipments (ids separated by ';') in one PDF.
        /// </summary>
        public Task StartShipmentLabel(string shipmentIds)
        {
            // Ids are passed on unchanged, so joining several with ';' is up to the caller.
            return SendAsync(HttpMethod.Get, MyHistoryUrl.ShipmentLabels(shipmentIds));
        }
    }
}
