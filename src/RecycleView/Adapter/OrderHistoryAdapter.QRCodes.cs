using System.Linq;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.JourneyMyHistory;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public partial class OrderHistoryAdapter
    {
        /// <summary>
        /// Asks in one request for the QR codes of the order's shipments that have one (tracked,
        /// label still usable); the shipments are cached so the answer can be shown beside them.
        /// </summary>
        public void ViewQRCodes(Transaction transaction)
        {
            var shipments = MyHistoryHelper.QRCodeShipments(transaction);
            TransactionHistoryCache.Instance.SelectedTransaction = transaction;
            TransactionHistoryCache.Instance.MultipleShipments = shipments;

            new HttpClientRequestSendAnItemShipmentQRCode(activity as INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>, BaseHelper.CreateHttpHelperModel(activity, _keychain.GetKeyChainValue("Send an item").Key))
                .StartShipmentQRCode(string.Join(';', shipments.Select(x => x.ShipmentIdentifier)));
        }
    }
}
