/*
 * Lazily created static instance holding the shipment, transaction, collection, refund reasons and
 * reason chosen in the purchase-history screens, shared across them.
 */
using System.Collections.Generic;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.JourneyMyHistory
{
    public class TransactionHistoryCache
    {
        public string SelectedEpopReferenceNumber { get; set; }

        /// <summary>
        /// Clears the selections and refund reason, but leaves MultipleShipments and
        /// RefundReasonsModel as they are.
        /// </summary>
        public void Reset()
        {
            SelectedShipment = null;
            SelectedEpopReferenceNumber = null;
            SelectedTransaction = null;
            SelectedCollection = null;
            RefundReason = string.Empty;
        }

        private static TransactionHistoryCache instance;
        public static TransactionHistoryCache Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TransactionHistoryCache();
                }

                return instance;
            }
        }

        public Shipment SelectedShipment;
        public Transaction SelectedTransaction;
        public Collection SelectedCollection;
        public List<Shipment> MultipleShipments { get; set; }
        public RefundReasonsResponseModel RefundReasonsModel;
        /// <summary>
        /// Starts as an empty string, and Reset restores the empty string rather than null.
        /// </summary>
        public string RefundReason = string.Empty;
    }
}
