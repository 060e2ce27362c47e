/*
 * Runs pure checks of the tracking helpers, with no phone or server involved. Each theory feeds
 * fixed inputs to one static helper and compares what it returns. The facts build small in-memory
 * models and check how a helper sorts or rewrites them. The merge test has a required order:
 * aliases are copied from the history into the summary before notifications are merged, so the
 * merged row already carries its alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.TrackAnItem;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.Errors;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules tracking rests on: which codes are tracked and how, what a barcode or a photo
    /// gives, the delivery estimates shown, and how the list is put together.
    /// </summary>
    public class TrackingRulesTests
    {
        /// <summary>
        /// Each row gives the expected flags in the order valid, pan, partner carrier, barcoded
        /// stamp. The second row shows that spaces and lower case are accepted for the same code as
        /// the first. The short code and the empty string are rejected with every flag false.
        /// </summary>
        [Theory]
        [InlineData("AB123456785GB", true, false, false, false)]
        [InlineData(" ab 123 456 785 gb ", true, false, false, false)]
        [InlineData("1234567890", true, true, false, false)]
        [InlineData("PB1234567", false, false, true, false)]
        [InlineData("JGB6200012345678", false, false, false, true)]
        [InlineData("AB12345GB", false, false, false, false)]
        [InlineData("", false, false, false, false)]
        public void Tracking_number_rules(string number, bool valid, bool pan, bool partnerCarrier, bool barcodedStamp)
        {
            // The four flags are compared as one tuple, so a failure shows the whole set at once.
            var result = TrackingHelper.ValidateReferenceNumber(number);
            Assert.Equal((valid, pan, partnerCarrier, barcodedStamp), (result.IsValid, result.IsPanNumber, result.IsParcelForce, result.IsPennyBlack));
            // An error message is expected exactly when the number is invalid: a valid number must
            // leave it null and an invalid one must set it.
            Assert.Equal(valid, result.ErrorMessage == null);
        }

        /// <summary>
        /// A long label barcode yields the thirteen-character number inside it. A code that is
        /// itself a number comes back unchanged, and a null barcode gives an empty string, not
        /// null.
        /// </summary>
        [Theory]
        [InlineData("AB123456785GB", "AB123456785GB")]
        [InlineData("JGB 62 000 AB123456785GB 0100 N19GU", "AB123456785GB")]
        [InlineData("JGB6200012345678", "JGB6200012345678")]
        [InlineData(null, "")]
        public void Number_from_barcode(string barcode, string expected) => Assert.Equal(expected, TrackingHelper.GetReferenceNumberFromBarcode(barcode));

        /// <summary>
        /// The number is found on its own line among other text. A run of digits with no letters
        /// around it, and empty text, both give an empty string.
        /// </summary>
        [Theory]
        [InlineData("Posted 12/05\nAB123456785GB\nThank you", "AB123456785GB")]
        [InlineData("Ref: 1234567890123", "")]
        [InlineData("", "")]
        public void Number_read_from_a_photo(string text, string expected) => Assert.Equal(expected, OCRHelper.GetReferenceNumber(text));

        /// <summary>
        /// Days are offsets from today, so the expected wording does not depend on the run date.
        /// Zero gives today plus the window, and one with no times gives tomorrow alone. A past
        /// date gives nothing even with times, and no date with times gives only the window, e.g.
        /// 12:30 and 13:30 become 12:30pm - 1:30pm.
        /// </summary>
        [Theory]
        [InlineData(0, "09:00", "11:00", "Expected today, 9:00am - 11:00am")]
        [InlineData(1, null, null, "Expected tomorrow")]
        [InlineData(-1, "09:00", "11:00", "")]
        [InlineData(null, "12:30", "13:30", "Expected 12:30pm - 1:30pm")]
        [InlineData(null, null, null, "")]
        public void Estimated_delivery_of_a_list_row(int? days, string start, string end, string expected)
        {
            // A null day count leaves Date null, the case where only the window can be shown.
            var estimate = new EstimatedDelivery { Date = days == null ? null : DateTime.Today.AddDays(days.Value), StartOfEstimatedWindow = start, EndOfEstimatedWindow = end };
            Assert.Equal(expected, TrackingHelper.RefreshItemHistoryEDW(estimate));
        }

        /// <summary>
        /// Only the out-for-delivery row gets the window sentence, which begins with a space so it
        /// can follow other text. The delivered row gives an empty string even with both times, and
        /// so does the row missing its start.
        /// </summary>
        [Theory]
        [InlineData("Out for delivery", "09:00", "11:00", " Your estimated delivery window is 9:00am - 11:00am.")]
        [InlineData("Delivered", "09:00", "11:00", "")]
        [InlineData("Item received", null, "11:00", "")]
        public void Estimated_delivery_window_of_a_result(string lastEvent, string start, string end, string expected)
        {
            Assert.Equal(expected, TrackingHelper.GetEstimatedDeliveryWindow(lastEvent, new EstimatedDelivery { StartOfEstimatedWindow = start, EndOfEstimatedWindow = end }));
        }

        /// <summary>
        /// E1143 is both a no-tracking answer and first or second class, E1144 is only no-tracking,
        /// and E1145 is neither. The class check must agree for a network error and for a mail
        /// piece error.
        /// </summary>
        [Theory]
        [InlineData("E1143", true, true)]
        [InlineData("E1144", true, false)]
        [InlineData("E1145", false, false)]
        public void No_tracking_answers(string errorCode, bool noTracking, bool firstOrSecondClass)
        {
            // Both code fields get the same value, so whichever field a helper reads holds it.
            var error = new NetworkError { ErrorCode = errorCode, TealiumErrorCode = errorCode };
            Assert.Equal(noTracking, TealiumTrackAnItemError.Network.IsNoTrackingAvailable(error.TealiumErrorCode));
            Assert.Equal(firstOrSecondClass, TrackingHelper.IsFirstOrSecondClass(error));
            Assert.Equal(firstOrSecondClass, TrackingHelper.IsFirstOrSecondClass(new MailPieces { Error = new MailPieceError { ErrorCode = errorCode } }));
        }

        [Fact]
        public void List_merges_aliases_and_notifications()
        {
            // The history entry carries the alias, and copying aliases into the summary gives the
            // matching summary row that alias.
            var history = new TrackingHistoryApiModel { MailPieces = { new TrackingHistoryItem { MailPieceId = "AB123456785GB", Alias = "Books" } } };
            var summary = new TrackingSummaryApiModel { MailPieces = { new MailPieces { MailPieceId = "AB123456785GB", Status = "200" } } };
            AliasHelper.AddAliasToSummaryModel(summary, AliasHelper.SaveAliasFromHistory(history));
            // The notifications cover three cases: one for the row already in the summary, one for
            // a number the summary lacks, and a visited one for a number also absent from the
            // summary.
            var notifications = new List<VisitedMailPieces>
            {
                new VisitedMailPieces { MailPieceId = "AB123456785GB", Visited = false, IsTrackingHistoryItem = true },
                new VisitedMailPieces { MailPieceId = "LM678901230GB", Visited = false, StatusCategory = "Expecting it" },
                new VisitedMailPieces { MailPieceId = "CD234567896GB", Visited = true, IsTrackingHistoryItem = true }
            };
            TrackingHelper.MergeNotifications(notifications, summary, true);
            // The unvisited missing item is added first and the existing row stays second. The
            // visited notification adds no row.
            Assert.Equal(new[] { "LM678901230GB", "AB123456785GB" }, summary.MailPieces.Select(x => x.MailPieceId));
            Assert.Equal("Books", summary.MailPieces[1].Alias);
            // The existing row takes the notification's unvisited state and keeps the alias from
            // the earlier step.
            Assert.False(summary.MailPieces[1].HasBeenVisited);
            // The row added from a notification is flagged as not having come from the summary
            // response.
            Assert.True(summary.MailPieces[0].NotInSummaryResponse);
        }

        [Fact]
        public void Events_latest_first()
        {
            // The events are out of order, and one has a date that cannot be parsed.
            var events = new List<TrackingEvent>
            {
                new TrackingEvent { EventName = "Received", EventDateTime = "2024-05-01T08:00:00" },
                new TrackingEvent { EventName = "Unknown", EventDateTime = "soon" },
                new TrackingEvent { EventName = "Delivered", EventDateTime = "2024-05-02T10:42:00" }
            };
            // Parsed dates sort newest first, and the unparseable event goes last.
            Assert.Equal(new[] { "Delivered", "Received", "Unknown" }, TrackingHelper.SortEventsByDate(events).Select(x => x.EventName));
        }

        /// <summary>
        /// A W1001 warning in the footer requires the postcode check; any other warning code, or no
        /// footer, does not.
        /// </summary>
        [Theory]
        [InlineData("W1001", true)]
        [InlineData("W2000", false)]
        [InlineData(null, false)]
        public void Guests_verify_the_postcode_before_proof_of_delivery(string warning, bool required)
        {
            // A null warning builds no footer at all, so the helper is also tested on null input
            // rather than on an empty warning list.
            var footer = warning == null ? null : new IntegrationFooter { Warnings = { new IntegrationFooterMessage { WarningCode = warning } } };
            Assert.Equal(required, TrackingHelper.IsPostcodeVerificationRequired(footer));
        }
    }
}
