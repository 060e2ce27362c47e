using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.TrackAnItem;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace Library.SelveTor.Portable.Utils
{
    public class ReferenceNumberValidation
    {
        public bool IsValid { get; set; }
        public bool IsPanNumber { get; set; }
        public bool IsParcelForce { get; set; }
        public bool IsPennyBlack { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Rules of tracking numbers and of the tracked items' list. Numbers are compared in upper
    /// case with only letters and digits: "ab 123 456 785 gb" is "AB123456785GB".
    /// <list type="bullet">
    /// <item>Tracked items: two letters, nine digits, two letters (AB123456785GB).</item>
    /// <item>Passport application numbers (PAN): ten digits; they are tracked as documents.</item>
    /// <item>Partner carrier (Parcelforce) numbers: two letters and seven digits (PB1234567).</item>
    /// <item>Barcoded stamps: the code printed on the stamp, starting with JGB.</item>
    /// </list>
    /// </summary>
    public static class TrackingHelper
    {
        private static readonly Regex TrackedItem = new("^[A-Z]{2}[0-9]{9}[A-Z]{2}$");
        private static readonly Regex TrackedItemInBarcode = new("[A-Z]{2}[0-9]{9}[A-Z]{2}");
        private static readonly Regex PanNumber = new("^[0-9]{10}$");
        private static readonly Regex PartnerCarrier = new("^[A-Z]{2}[0-9]{7}$");
        private static readonly Regex BarcodedStamp = new("^JGB[A-Z0-9]{10,}$");
        private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-GB");

        /// <summary>
        /// Partner carrier numbers and barcoded stamps are not tracked here: they come back
        /// invalid with their flag set, unless the caller allows them.
        /// </summary>
        public static ReferenceNumberValidation ValidateReferenceNumber(string referenceNumber, bool allowPartnerCarrier = false, bool allowBarcodedStamp = false)
        {
            var number = RemoveInvalidCharactersFromReferenceNumber(referenceNumber);
            if (number.Length == 0)
            {
                return new ReferenceNumberValidation { ErrorMessage = StringResource.please_enter_a_tracking_code };
            }
            if (PanNumber.IsMatch(number))
            {
                return new ReferenceNumberValidation { IsValid = true, IsPanNumber = true };
            }
            if (TrackedItem.IsMatch(number))
            {
                return new ReferenceNumberValidation { IsValid = true };
            }
            if (PartnerCarrier.IsMatch(number))
            {
                return new ReferenceNumberValidation { IsValid = allowPartnerCarrier, IsParcelForce = true, ErrorMessage = StringResource.the_tracking_code_you_have_entered_ };
            }
            if (BarcodedStamp.IsMatch(number))
            {
                return new ReferenceNumberValidation { IsValid = allowBarcodedStamp, IsPennyBlack = true, ErrorMessage = StringResource.you_scanned_a_barcoded_stamp };
            }
            return new ReferenceNumberValidation { ErrorMessage = StringResource.we_dont_seem_to_recognize_this_tracking_code_ };
        }

        /// <summary>
        /// A label's 2D barcode carries more than the number: the tracked item number inside it is
        /// taken. Any other barcode (a 1D label barcode, a stamp) is returned whole.
        /// </summary>
        public static string GetReferenceNumberFromBarcode(string barcode)
        {
            var text = RemoveInvalidCharactersFromReferenceNumber(barcode);
            var match = TrackedItemInBarcode.Match(text);
            return text.Length > 13 && match.Success ? match.Value : text;
        }

        public static string RemoveInvalidCharactersFromReferenceNumber(string referenceNumber)
        {
            return referenceNumber == null ? string.Empty : Regex.Replace(referenceNumber, "[^A-Za-z0-9]", string.Empty).ToUpperInvariant();
        }

        /// <summary>A word read from a photo counts only if it is a whole tracked item number.</summary>
        public static bool IsValidReferenceNumberForOCR(string word)
        {
            return word != null && TrackedItem.IsMatch(word.ToUpperInvariant());
        }

        public static bool IsFirstOrSecondClass(MailPieces mailPieces)
        {
            return mailPieces?.Error?.ErrorCode == TrackingApiEventCodes.firstOrSecondClassErrorCode;
        }

        public static bool IsFirstOrSecondClass(NetworkError error)
        {
            return error?.ErrorCode == TrackingApiEventCodes.firstOrSecondClassErrorCode;
        }

        public static bool IsEventDelivered(string eventCode)
        {
            return eventCode != null && TrackingApiEventCodes.deliveredEventCodes.Contains(eventCode.ToUpperInvariant());
        }

        public static bool IsFeeToPay(string eventCode)
        {
            return eventCode != null && TrackingApiEventCodes.feeToPayEventCodes.Contains(eventCode.ToUpperInvariant());
        }

        public static bool IsPostcodeVerificationRequired(IntegrationFooter integrationFooter)
        {
            return integrationFooter?.Warnings?.Any(x => x?.WarningCode == TrackingApiEventCodes.postcodeVerificationRequiredCode) == true;
        }

        public static bool IsDeliveredOrHasNoEdw(MailPieces mailPieces)
        {
            return IsEventDelivered(mailPieces?.LastEventCode ?? mailPieces?.Summary?.LastEventCode)
                || string.IsNullOrEmpty(RefreshItemHistoryEDW(mailPieces?.EstimatedDelivery));
        }

        /// <summary>
        /// The estimate a list row shows: "Expected today, 9:00am - 11:00am", "Expected tomorrow",
        /// "Expected Friday 18 December". A day already past, or no day and no window, gives "".
        /// </summary>
        public static string RefreshItemHistoryEDW(EstimatedDelivery estimatedDelivery)
        {
            var window = FormatWindow(estimatedDelivery);
            var date = estimatedDelivery?.Date?.Date;
            if (date == null)
            {
                return window.Length == 0 ? string.Empty : string.Format(StringResource.expected_0, window);
            }
            if (date < DateTime.Today)
            {
                return string.Empty;
            }
            var day = date == DateTime.Today ? StringResource.expected_today
                : date == DateTime.Today.AddDays(1) ? StringResource.expected_tomorrow
                : string.Format(StringResource.expected_0, date.Value.ToString("dddd d MMMM", English));
            return window.Length == 0 ? day : day + ", " + window;
        }

        /// <summary>
        /// The window sentence added to the result's summary line; none once the last event is a
        /// delivery or when the estimate has no window.
        /// </summary>
        public static string GetEstimatedDeliveryWindow(string lastEventName, EstimatedDelivery estimatedDelivery)
        {
            var window = FormatWindow(estimatedDelivery);
            if (window.Length == 0 || (lastEventName ?? string.Empty).StartsWith("Delivered", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            return string.Format(StringResource.your_estimated_delivery_window_is_0, window);
        }

        private static string FormatWindow(EstimatedDelivery estimatedDelivery)
        {
            if (!TimeSpan.TryParse(estimatedDelivery?.StartOfEstimatedWindow, CultureInfo.InvariantCulture, out var start)
                || !TimeSpan.TryParse(estimatedDelivery?.EndOfEstimatedWindow, CultureInfo.InvariantCulture, out var end))
            {
                return string.Empty;
            }
            return FormatTime(start) + " - " + FormatTime(end);
        }

        private static string FormatTime(TimeSpan time) => DateTime.Today.Add(time).ToString("h:mmtt", English).ToLowerInvariant();

        /// <summary>Latest event first; events with no readable date go last.</summary>
        public static List<TrackingEvent> SortEventsByDate(List<TrackingEvent> events)
        {
            return events?.OrderByDescending(x => ParseDate(x?.EventDateTime)).ToList() ?? new List<TrackingEvent>();
        }

        /// <summary>Latest event first, like the events of an item.</summary>
        public static List<TrackingHmpoDetailsModel> ReorderHmpoMailList(List<TrackingHmpoDetailsModel> list)
        {
            return list?.OrderByDescending(x => ParseDate(x?.LastEventDateTime)).ToList();
        }

        private static DateTime ParseDate(string date)
        {
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) ? parsed : DateTime.MinValue;
        }

        /// <summary>Puts an alias edited on the result screen on the listed item; null when it is not listed.</summary>
        public static MailPieces RefreshAlias(string mailPieceId, string alias, TrackingSummaryApiModel model)
        {
            var mailPiece = Find(model, mailPieceId);
            if (mailPiece != null)
            {
                mailPiece.Alias = alias;
            }
            return mailPiece;
        }

        /// <summary>Marks the listed item the user just opened from a notification as seen.</summary>
        public static MailPieces RefreshHistoryItem(VisitedMailPieces notification, TrackingSummaryApiModel model)
        {
            var mailPiece = Find(model, notification?.MailPieceId);
            if (mailPiece != null)
            {
                mailPiece.HasBeenVisited = notification.Visited;
                if (notification.EstimatedDelivery?.Date != null)
                {
                    mailPiece.EstimatedDelivery = notification.EstimatedDelivery;
                }
            }
            return mailPiece;
        }

        /// <summary>
        /// Listed items take the seen state of their notification; items a sender told us about
        /// that are not listed yet go to the top of the list, marked as not from the summary.
        /// </summary>
        public static void MergeNotifications(List<VisitedMailPieces> notifications, TrackingSummaryApiModel model, bool hasNotifications)
        {
            if (!hasNotifications || model?.MailPieces == null)
            {
                return;
            }
            foreach (var notification in notifications)
            {
                var mailPiece = Find(model, notification.MailPieceId);
                if (mailPiece != null)
                {
                    mailPiece.HasBeenVisited = notification.Visited;
                }
                else if (!notification.IsTrackingHistoryItem)
                {
                    model.MailPieces.Insert(0, new MailPieces
                    {
                        MailPieceId = notification.MailPieceId,
                        Status = "200",
                        Alias = notification.Alias,
                        StatusCategory = notification.StatusCategory,
                        LastEventCode = notification.LastEventCode,
                        LastEventDateTime = notification.LastEventDateTime,
                        CarrierShortName = notification.CarrierShortName,
                        EstimatedDelivery = notification.EstimatedDelivery,
                        HasBeenVisited = notification.Visited,
                        NotInSummaryResponse = true
                    });
                }
            }
        }

        private static MailPieces Find(TrackingSummaryApiModel model, string mailPieceId)
        {
            return mailPieceId == null ? null : model?.MailPieces?.FirstOrDefault(x => string.Equals(x?.MailPieceId, mailPieceId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
