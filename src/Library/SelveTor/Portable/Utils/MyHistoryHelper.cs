using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// The rules and texts of the purchase history: prices, addresses, label, refund and
    /// collection states, and which links an order card offers (at most four).
    /// </summary>
    public static class MyHistoryHelper
    {
        public const string CollectionCancelledStatus = "Cancelled";
        public const int MaxButtons = 4;

        /// <summary>
        /// Statuses in which a collection can no longer be changed (cancelled or under way).
        /// </summary>
        private static readonly string[] FinalCollectionStatuses = { "Collected", CollectionCancelledStatus, "Pending", "Processing" };

        public static string FormatPrice(decimal price) => "£" + price.ToString("0.00", CultureInfo.InvariantCulture);

        public static string GetPrice(Shipment shipment) => FormatPrice(shipment?.Payment?.Price ?? 0);

        public static string GetPrice(Collection collection) => FormatPrice(collection?.Price ?? 0);

        public static string GetPrice(StampEnhancement stampEnhancement) => FormatPrice(stampEnhancement?.Price ?? 0);

        /// <summary>
        /// Compensation in whole pounds when it has no pence, e.g. "£150" or "£20.50".
        /// </summary>
        public static string GetCompensation(Shipment shipment)
        {
            decimal value = shipment?.Compensation ?? 0;
            return value % 1 == 0 ? "£" + value.ToString("0", CultureInfo.InvariantCulture) : FormatPrice(value);
        }

        /// <summary>
        /// "2 items, 1 collection"; a part that is zero is left out, and nothing at all gives "0 items".
        /// </summary>
        public static string NItems(int items, int collections = 0)
        {
            var parts = new List<string>();
            if (items > 0 || collections == 0)
            {
                parts.Add(string.Format(items == 1 ? StringResource.x_item : StringResource.x_items, items));
            }
            if (collections > 0)
            {
                parts.Add(string.Format(collections == 1 ? StringResource.x_collection : StringResource.x_collections, collections));
            }
            return string.Join(", ", parts);
        }

        /// <summary>
        /// The first package's format and weight band, e.g. "Small parcel • Up to 2kg".
        /// </summary>
        public static string GetWeightAndFormat(Shipment shipment)
        {
            var package = shipment?.Packages?.FirstOrDefault();
            var parts = new List<string>();
            string format = SendAnItemHelper.FormatPackageFormatIdentifier(package?.PackageFormatIdentifier);
            if (!string.IsNullOrWhiteSpace(format))
            {
                parts.Add(format);
            }
            int grams = package?.WeightInGrams ?? 0;
            if (grams > 0)
            {
                string weight = grams >= 1000 && grams % 1000 == 0 ? grams / 1000 + "kg" : grams >= 1000 ? (grams / 1000m).ToString("0.##", CultureInfo.InvariantCulture) + "kg" : grams + "g";
                parts.Add(string.Format(StringResource.up_to_blank, weight));
            }
            return string.Join($" {StringResource.bullet_point_no_spaces} ", parts);
        }

        public static string GetTrackingNumber(Shipment shipment) => shipment?.GetTrackingNumber();

        public static string GetIndiciaId(Shipment shipment) => shipment?.GetIndiciaId();

        /// <summary>
        /// The tracking number to show on the card, or null for an untracked service.
        /// </summary>
        public static string ShowTrackingNumber(Shipment shipment) => IsIneligibleForTracking(shipment) ? null : GetTrackingNumber(shipment);

        public static string ShouldShowSupplementMessage(Shipment shipment) =>
            shipment?.Supplement > 0 ? string.Format(StringResource.a_supplement_of_blank_was_paid_, FormatPrice(shipment.Supplement)) : null;

        public static bool IsLabelExpiered(Shipment shipment) => shipment == null || shipment.expired;

        /// <summary>
        /// True once a refund was asked for; the date is the first request's.
        /// </summary>
        public static bool IsShipmentRefunded(Shipment shipment, out DateTime? refundedDate)
        {
            var refund = shipment?.Payment?.Refunds?.FirstOrDefault();
            refundedDate = refund?.RequestedOn;
            return refund != null;
        }

        /// <summary>
        /// A paid label that can still be used can be refunded.
        /// </summary>
        public static bool CanRefundShipment(Shipment shipment) => !IsLabelExpiered(shipment) && shipment.Payment?.Price > 0;

        public static bool IsIneligibleForTracking(Shipment shipment) => string.IsNullOrWhiteSpace(GetTrackingNumber(shipment));

        /// <summary>
        /// A certificate is made for a tracking number or an indicia id; without either there is none.
        /// </summary>
        public static bool IsIneligibleForEpop(Shipment shipment) => IsIneligibleForTracking(shipment) && string.IsNullOrWhiteSpace(GetIndiciaId(shipment));

        /// <summary>
        /// The counter reads the tracking barcode from the QR code, so untracked items have none.
        /// </summary>
        public static bool HideQRCode(Shipment shipment) => IsIneligibleForTracking(shipment);

        /// <summary>
        /// The history entry of the shipment's item, by tracking number or indicia id.
        /// </summary>
        public static ProofsOfPostageHistoryEntryModel Find(List<ProofsOfPostageHistoryEntryModel> history, Shipment shipment)
        {
            string trackingNumber = GetTrackingNumber(shipment), indiciaId = GetIndiciaId(shipment);
            return history?.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x?.MailPieceId) && (x.MailPieceId == trackingNumber || x.MailPieceId == indiciaId));
        }

        /// <summary>
        /// Amending and cancelling end at the start of the collection day.
        /// </summary>
        public static bool HasCollectionReachedCutOffTime(Collection collection) => DateTime.Now >= collection.CollectionDateTime.Date;

        public static bool TransactionHasMaxButtons(int buttonCount) => buttonCount >= MaxButtons;

        public static bool ShowViewLabelsCtaForTransaction(int buttonCount, Transaction transaction) =>
            !TransactionHasMaxButtons(buttonCount) && LabelShipments(transaction).Any();

        public static bool ShowViewQrCodesCtaForTransaction(int buttonCount, Transaction transaction) =>
            !TransactionHasMaxButtons(buttonCount) && QRCodeShipments(transaction).Any();

        public static bool ShowAmendCollectionAndCancelCollectionCtasForTransaction(int buttonCount, Transaction transaction) =>
            !TransactionHasMaxButtons(buttonCount) && transaction?.Collections?.Any(CanChangeCollection) == true;

        public static bool ShowArrangeCollectionCtaForTransaction(int buttonCount, Transaction transaction) =>
            !TransactionHasMaxButtons(buttonCount) && LabelShipments(transaction).Any() && !HasValidCollection(transaction);

        public static bool ShowFindNearestDropOffCtaForTransaction(int buttonCount, Transaction transaction) =>
            !TransactionHasMaxButtons(buttonCount) && LabelShipments(transaction).Any() && !HasValidCollection(transaction);

        /// <summary>
        /// Offered for the first shipment when its certificate is on the phone or in the history, as
        /// the order details offer it: not for an expired label that is the order's only item with no
        /// collection booked.
        /// </summary>
        public static bool ShowProofOfPostingCtaForTransaction(int buttonCount, ProofsOfPostageHistoryEntryModel proofOfPosting, ProofsOfPostageModel tempProofOfPostage, Transaction transaction, Shipment shipment) =>
            !TransactionHasMaxButtons(buttonCount) && (proofOfPosting != null || tempProofOfPostage?.PdfBytes != null)
            && !IsIneligibleForEpop(shipment) && !IsShipmentRefunded(shipment, out _)
            && !(IsLabelExpiered(shipment) && transaction?.Shipments?.Count == 1 && transaction.Collections != null && !HasValidCollection(transaction));

        public static bool ShowSendSimilarItemCtaForTransaction(int buttonCount, Transaction transaction, Shipment shipment) =>
            !TransactionHasMaxButtons(buttonCount) && shipment != null && !IsShipmentRefunded(shipment, out _);

        public static bool ShowTrackThisItemCtaForTransaction(int buttonCount, Transaction transaction, Shipment shipment) =>
            !TransactionHasMaxButtons(buttonCount) && !IsIneligibleForTracking(shipment) && !IsShipmentRefunded(shipment, out _);

        /// <summary>
        /// The shipments whose labels can still be shown (not expired, not refunded).
        /// </summary>
        public static List<Shipment> LabelShipments(Transaction transaction) =>
            transaction?.Shipments?.Where(x => x != null && x.DisplayLabels(null)).ToList() ?? new List<Shipment>();

        public static List<Shipment> QRCodeShipments(Transaction transaction) => LabelShipments(transaction).Where(x => !HideQRCode(x)).ToList();

        private static bool CanChangeCollection(Collection collection) =>
            collection != null && !HasCollectionReachedCutOffTime(collection) && !FinalCollectionStatuses.Contains(collection.CollectionStatus);

        private static bool HasValidCollection(Transaction transaction) => transaction?.Collections?.Any(x => x?.CollectionStatus != CollectionCancelledStatus) == true;

        public static string GetDatePostageCreatedOn(DateTime timeStamp) => string.Format(StringResource.added_blank, timeStamp.ToString("d MMMM yyyy", CultureInfo.InvariantCulture));

        public static string ShipmentToAddressWithLineBreaks(Shipment shipment) => AddressWithLineBreaks(shipment?.Recipient?.Address);

        public static string ShipmentFromAddressWithLineBreaks(Shipment shipment) => AddressWithLineBreaks(shipment?.Sender?.Address);

        public static string CollectionFromAddressWithLineBreaks(Collection collection) => AddressWithLineBreaks(collection?.Address);

        public static string StampEnhancementFromAddressWithLineBreaks(ShipmentAddress address) => AddressWithLineBreaks(address);

        public static string StampEnhancementToAddressWithLineBreaks(ShipmentAddress address) => AddressWithLineBreaks(address);

        /// <summary>
        /// Name, address lines, town and postcode, one a line, empty parts left out.
        /// </summary>
        private static string AddressWithLineBreaks(ShipmentAddress address)
        {
            if (address == null)
            {
                return string.Empty;
            }
            var lines = new[] { $"{address.FirstName} {address.LastName}".Trim(), address.AddressLine1, address.AddressLine2, address.Town, address.Postcode };
            return string.Join("\n", lines.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }
    }
}
