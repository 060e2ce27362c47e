using System;
using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Portable.Utils;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// One page of the signed-in user's purchases, newest first.
    /// </summary>
    public class TransactionResponseModel
    {
        public int Page { get; set; }
        public int TotalPages { get; set; }
        public List<Transaction> Transactions { get; set; }
    }

    /// <summary>
    /// A purchase: items sent (shipments), collections booked and stamp upgrades, paid together.
    /// </summary>
    public class Transaction
    {
        public const string DropOffChargeType = "DropOffCharge";

        public string TransactionIdentifier { get; set; }
        public string TransactionType { get; set; }
        public string PaymentCode { get; set; }
        public string TransactionPaymentEmailAddress { get; set; }
        public DateTime CreatedOnLocal { get; set; }
        public decimal TotalPrice { get; set; }
        public List<Shipment> Shipments { get; set; }
        public List<Collection> Collections { get; set; }
        public List<StampEnhancement> StampEnhancements { get; set; }

        public string GetPrice() => MyHistoryHelper.FormatPrice(TotalPrice);

        /// <summary>
        /// The charge paid for handing an item in at a post office counter, with no items of its own.
        /// </summary>
        public bool IsDropOffCharge() => TransactionType == DropOffChargeType;
    }

    public class Shipment
    {
        public string ShipmentIdentifier { get; set; }
        public string ShippingServiceIdentifier { get; set; }
        public string ShippingServiceName { get; set; }
        public decimal Compensation { get; set; }
        public decimal Supplement { get; set; }
        /// <summary>
        /// Set by the server once the label can no longer be used for posting.
        /// </summary>
        public bool expired { get; set; }
        public ShipmentContact Sender { get; set; }
        public ShipmentContact Recipient { get; set; }
        public ShipmentPayment Payment { get; set; }
        public List<ShipmentPackage> Packages { get; set; }

        public string GetTrackingNumber() => Packages?.FirstOrDefault()?.TrackingNumber;

        public string GetIndiciaId() => Packages?.FirstOrDefault()?.IndiciaId;

        /// <summary>
        /// True when the label of this shipment can still be shown; otherwise its id is added to
        /// <paramref name="hiddenShipmentIds"/>, so callers can count the labels left to show.
        /// </summary>
        public bool DisplayLabels(List<string> hiddenShipmentIds)
        {
            bool display = !MyHistoryHelper.IsLabelExpiered(this) && !MyHistoryHelper.IsShipmentRefunded(this, out _);
            if (!display)
            {
                hiddenShipmentIds?.Add(ShipmentIdentifier);
            }
            return display;
        }
    }

    public class ShipmentPackage
    {
        public string TrackingNumber { get; set; }
        public string IndiciaId { get; set; }
        public string PackageFormatIdentifier { get; set; }
        public int WeightInGrams { get; set; }
    }

    public class ShipmentContact
    {
        public ShipmentAddress Address { get; set; }
    }

    public class ShipmentAddress
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Town { get; set; }
        public string Postcode { get; set; }
    }

    public class ShipmentPayment
    {
        public decimal Price { get; set; }
        public List<ShipmentRefund> Refunds { get; set; }
    }

    /// <summary>
    /// A refund asked for a shipment; the refund request answers with the one it stored.
    /// </summary>
    public class ShipmentRefund
    {
        public DateTime RequestedOn { get; set; }
        public string ReasonCode { get; set; }
    }

    public class Collection
    {
        public string CollectionId { get; set; }
        public string CollectionStatus { get; set; }
        public DateTime CollectionDateTime { get; set; }
        public decimal Price { get; set; }
        public ShipmentAddress Address { get; set; }
        public List<Item> Items { get; set; }
    }

    public class Item
    {
        public string ItemBarcodeId { get; set; }
    }

    public class StampEnhancement
    {
        public string StampEnhancementType { get; set; }
        public decimal Price { get; set; }
        public ShipmentAddress SenderAddress { get; set; }
        public ShipmentAddress RecipientAddress { get; set; }
    }

    /// <summary>
    /// A link under an order-details card: its text and what a tap does.
    /// </summary>
    public class ExpandableAction
    {
        public string ActionName { get; set; }
        public Action Action { get; set; }
    }
}
