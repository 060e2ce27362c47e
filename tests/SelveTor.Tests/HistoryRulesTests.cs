/*
 * Checks the order-history rules without the app running, through fixed data rows. Each row builds
 * a one-package shipment or a transaction with a chosen collection state, calls the history
 * helpers, and compares the result with the expected flags or texts. The first three tests cover
 * which order-card links show, when proof of posting is offered, and the label and refund states.
 * The rest cover the texts for item counts, package weight, compensation, supplement, price and
 * label barcode data. The last test covers finding an item's proof-of-posting entry.
 */
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.Barcode;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules the purchase history rests on: which links an order card offers, label and refund
    /// states, and the texts of prices, item counts, weights and a label's 2D barcode data.
    /// </summary>
    public class HistoryRulesTests
    {
        /// <summary>
        /// Builds one shipment with a single package carrying the given tracking number and indicia
        /// id. A refunded shipment gets exactly one refund with a fixed request date, and the
        /// default price is non-zero so the refund rules see a paid item.
        /// </summary>
        private static Shipment Shipment(string trackingNumber, bool expired = false, bool refunded = false, decimal price = 3.35m) => new Shipment
        {
            ShipmentIdentifier = "SH-1",
            expired = expired,
            Payment = new ShipmentPayment { Price = price, Refunds = refunded ? new List<ShipmentRefund> { new ShipmentRefund { RequestedOn = new DateTime(2025, 6, 1) } } : new List<ShipmentRefund>() },
            Packages = new List<ShipmentPackage> { new ShipmentPackage { TrackingNumber = trackingNumber, IndiciaId = "IND1" } }
        };

        /// <summary>
        /// Each row's last value lists the links expected to show, space-separated. Rows 1 and 2
        /// show the same links with 0 and 2 buttons already used. With 4 used, no link shows. A
        /// refunded shipment shows none. An expired one keeps only "similar" and "track". A
        /// collection booked today (0 days away) drops "amend". A "Processing" collection drops
        /// both "amend" and "arrange".
        /// </summary>
        [Theory]
        [InlineData("TT100410045GB", false, false, "Booked", 3, 0, "labels qr amend similar track")]
        [InlineData("TT100410045GB", false, false, "Booked", 3, 2, "labels qr amend similar track")]
        [InlineData(null, false, false, null, 0, 0, "labels arrange dropoff similar")]
        [InlineData("TT100410045GB", true, false, null, 0, 0, "similar track")]
        [InlineData("TT100410045GB", false, true, null, 0, 0, "")]
        [InlineData("TT100410045GB", false, false, "Cancelled", 3, 0, "labels qr arrange dropoff similar track")]
        [InlineData("TT100410045GB", false, false, "Booked", 0, 0, "labels qr similar track")]
        [InlineData("TT100410045GB", false, false, "Processing", 3, 0, "labels qr similar track")]
        [InlineData("TT100410045GB", false, false, "Booked", 3, 4, "")]
        public void Order_card_links(string trackingNumber, bool expired, bool refunded, string collectionStatus, int collectionInDays, int buttonsUsed, string links)
        {
            var shipment = Shipment(trackingNumber, expired, refunded);
            var transaction = new Transaction
            {
                Shipments = new List<Shipment> { shipment },
                Collections = collectionStatus == null ? new List<Collection>() : new List<Collection> { new Collection { CollectionStatus = collectionStatus, CollectionDateTime = DateTime.Today.AddDays(collectionInDays).AddHours(9) } }
            };
            // The keys are added in the same order that the expected strings list the links.
            var shown = new Dictionary<string, bool>
            {
                ["labels"] = MyHistoryHelper.ShowViewLabelsCtaForTransaction(buttonsUsed, transaction),
                ["qr"] = MyHistoryHelper.ShowViewQrCodesCtaForTransaction(buttonsUsed, transaction),
                ["amend"] = MyHistoryHelper.ShowAmendCollectionAndCancelCollectionCtasForTransaction(buttonsUsed, transaction),
                ["arrange"] = MyHistoryHelper.ShowArrangeCollectionCtaForTransaction(buttonsUsed, transaction),
                ["dropoff"] = MyHistoryHelper.ShowFindNearestDropOffCtaForTransaction(buttonsUsed, transaction),
                ["similar"] = MyHistoryHelper.ShowSendSimilarItemCtaForTransaction(buttonsUsed, transaction, shipment),
                ["track"] = MyHistoryHelper.ShowTrackThisItemCtaForTransaction(buttonsUsed, transaction, shipment)
            };
            // Only links whose flag is true are joined, so a row that expects no link compares
            // against the empty string.
            Assert.Equal(links, string.Join(" ", shown.Where(x => x.Value).Select(x => x.Key)));
        }

        /// <summary>
        /// Proof of posting is offered when the item has a history entry, unless the only shipment
        /// is expired. It stays offered for an expired item when the order has two shipments or a
        /// booked collection, but not when the collection is cancelled.
        /// </summary>
        [Theory]
        [InlineData(false, 1, null, true, true)]
        [InlineData(true, 1, null, true, false)]
        [InlineData(true, 2, null, true, true)]
        [InlineData(true, 1, "Booked", true, true)]
        [InlineData(true, 1, "Cancelled", true, false)]
        [InlineData(false, 1, null, false, false)]
        public void Order_card_offers_proof_of_posting(bool expired, int shipments, string collectionStatus, bool inHistory, bool offered)
        {
            var shipment = Shipment("TT100410045GB", expired);
            var transaction = new Transaction
            {
                Shipments = Enumerable.Repeat(shipment, shipments).ToList(),
                Collections = collectionStatus == null ? new List<Collection>() : new List<Collection> { new Collection { CollectionStatus = collectionStatus } }
            };
            // When inHistory is false, a null entry stands for an item with no proof-of-posting
            // record, and that row expects false.
            var entry = inHistory ? new ProofsOfPostageHistoryEntryModel { MailPieceId = "TT100410045GB" } : null;
            Assert.Equal(offered, MyHistoryHelper.ShowProofOfPostingCtaForTransaction(0, entry, null, transaction, shipment));
        }

        /// <summary>
        /// A refunded shipment hides its label yet still counts as refundable, because
        /// CanRefundShipment is expected true for it. A zero price keeps the label shown but blocks
        /// a refund.
        /// </summary>
        [Theory]
        [InlineData(false, false, 3.35, true, false, true)]
        [InlineData(true, false, 3.35, false, false, false)]
        [InlineData(false, true, 3.35, false, true, true)]
        [InlineData(false, false, 0, true, false, false)]
        public void Label_and_refund_state(bool expired, bool refunded, double price, bool labelShown, bool isRefunded, bool paidAndUnexpired)
        {
            var shipment = Shipment("TT100410045GB", expired, refunded, (decimal)price);
            var hidden = new List<string>();
            // DisplayLabels adds an entry to the list it is given for each label it hides.
            Assert.Equal(labelShown, shipment.DisplayLabels(hidden));
            // Exactly one entry is added when the label is hidden, and none when it is shown.
            Assert.Equal(labelShown ? 0 : 1, hidden.Count);
            Assert.Equal(isRefunded, MyHistoryHelper.IsShipmentRefunded(shipment, out var on));
            // The out date is the refund's request date when the shipment is refunded, and null
            // otherwise.
            Assert.Equal(isRefunded ? new DateTime(2025, 6, 1) : null, on);
            Assert.Equal(paidAndUnexpired, MyHistoryHelper.CanRefundShipment(shipment));
        }

        /// <summary>
        /// An item count of zero is left out when there are collections ("2 collections"). With no
        /// items and no collections, the text is still "0 items".
        /// </summary>
        [Theory]
        [InlineData(1, 1, "1 item, 1 collection")]
        [InlineData(2, 0, "2 items")]
        [InlineData(0, 2, "2 collections")]
        [InlineData(0, 0, "0 items")]
        public void Items_count(int items, int collections, string text) => Assert.Equal(text, MyHistoryHelper.NItems(items, collections));

        /// <summary>
        /// Grams of 1000 or more are shown as kg (2000 → "2kg", 1500 → "1.5kg"), and less as g (750
        /// → "750g"). A null format gives an empty subtitle. Compensation drops whole-pound pence
        /// ("£150") but keeps two places otherwise ("£20.50"). The supplement message is null when
        /// the supplement is zero.
        /// </summary>
        [Theory]
        [InlineData("smallParcel", 2000, 150, 0, "Small parcel • Up to 2kg", "£150", null)]
        [InlineData("largeLetter", 750, 20.5, 0.5, "Large letter • Up to 750g", "£20.50", "A supplement of £0.50 was paid for this item")]
        [InlineData("mediumParcel", 1500, 0, 0, "Medium parcel • Up to 1.5kg", "£0", null)]
        [InlineData(null, 0, 0, 0, "", "£0", null)]
        public void Item_texts(string format, int grams, double compensation, double supplement, string subtitle, string compensationText, string supplementText)
        {
            // The rows pass doubles and cast them here, because attribute arguments in C# cannot
            // be decimal constants.
            var shipment = new Shipment { Compensation = (decimal)compensation, Supplement = (decimal)supplement, Packages = new List<ShipmentPackage> { new ShipmentPackage { PackageFormatIdentifier = format, WeightInGrams = grams } } };
            Assert.Equal(subtitle, MyHistoryHelper.GetWeightAndFormat(shipment));
            Assert.Equal(compensationText, MyHistoryHelper.GetCompensation(shipment));
            Assert.Equal(supplementText, MyHistoryHelper.ShouldShowSupplementMessage(shipment));
        }

        /// <summary>
        /// Unlike compensation, the order price always has two decimal places (1 → "£1.00"). Among
        /// these rows, only the "DropOffCharge" type counts as a drop-off charge.
        /// </summary>
        [Theory]
        [InlineData(5.19, "Purchase", "£5.19", false)]
        [InlineData(1, "DropOffCharge", "£1.00", true)]
        [InlineData(0, null, "£0.00", false)]
        public void Order_price_and_kind(double total, string type, string price, bool dropOffCharge)
        {
            var transaction = new Transaction { TotalPrice = (decimal)total, TransactionType = type };
            Assert.Equal((price, dropOffCharge), (transaction.GetPrice(), transaction.IsDropOffCharge()));
        }

        [Theory]
        [InlineData("SV1\u001dIND100310031\u001dTE11ST\u001d20250529", "SV1|IND100310031|TE11ST|20250529")]
        [InlineData(" SV1 \u001e\u001dIND2\r\n", "SV1|IND2")]
        [InlineData("", null)]
        [InlineData(null, null)]
        public void Label_2D_barcode_data(string label2D, string data) => Assert.Equal(data, BarcodeHelper.GetDataFrom2DBarcode(label2D));

        /// <summary>
        /// The tracking number is matched first. A package with no tracking number falls back to
        /// its indicia id. If neither is in the history, Find returns null, which the ?. passes
        /// through.
        /// </summary>
        [Theory]
        [InlineData("TT100410045GB", "IND1", "TT100410045GB")]
        [InlineData(null, "IND1", "IND1")]
        [InlineData("TT999999999GB", "IND9", null)]
        public void Proof_of_posting_entry_of_an_item(string trackingNumber, string indiciaId, string found)
        {
            var history = new List<ProofsOfPostageHistoryEntryModel>
            {
                new() { MailPieceId = "TT100410045GB" }, new() { MailPieceId = "IND1" }
            };
            var shipment = new Shipment { Packages = new List<ShipmentPackage> { new ShipmentPackage { TrackingNumber = trackingNumber, IndiciaId = indiciaId } } };
            Assert.Equal(found, MyHistoryHelper.Find(history, shipment)?.MailPieceId);
        }
    }
}
