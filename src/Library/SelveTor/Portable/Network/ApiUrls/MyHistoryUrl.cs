using System;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// Paths of the purchase history: orders, labels, QR codes, refunds, collections and proof of posting.
    /// </summary>
    public static class MyHistoryUrl
    {
        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        public static string Transactions(int page) => BaseUrl.Page($"sendanitem/v1/transactions?page={page}");

        /// <summary>shipmentIds: separated by ';'.</summary>
        public static string ShipmentLabels(string shipmentIds) => BaseUrl.Page("sendanitem/v1/shipments/labels?ids=" + Escape(shipmentIds));

        /// <summary>shipmentIds: separated by ';'.</summary>
        public static string ShipmentQRCodes(string shipmentIds) => BaseUrl.Page("sendanitem/v1/shipments/qrcodes?ids=" + Escape(shipmentIds));

        public static string RefundReasons() => BaseUrl.Page("sendanitem/v1/refunds/reasons");

        public static string Refunds() => BaseUrl.Page("sendanitem/v1/refunds");

        /// <summary>The web page that amends the collection booked with an order.</summary>
        public static string AmendCollection(string transactionId) => BaseUrl.Page("hybrid/collection/amend?transactionId=" + Escape(transactionId));

        public static string CancelCollection(string collectionId) => BaseUrl.Page($"collections/v1/{Escape(collectionId)}/cancel");

        public static string ProofsOfPostageHistory() => BaseUrl.Page("proofofposting/v1/history");

        public static string Epop(string referenceNumber) => BaseUrl.Page($"proofofposting/v1/epop/{Escape(referenceNumber)}");
    }
}
