/*
 * Builds the home ticker's lines lazily in a fixed order: the greeting, with the first name
 * appended when there is one, then one CreateNotification line per undeleted item due today or
 * later, earliest first, then each ticker message's text. A null item list or null ticker messages
 * yields nothing for that part.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// The lines of the home ticker: the hosted greeting, a line per item due today or later, and
    /// the hosted ticker messages.
    /// </summary>
    public static class TrackingNotificationHelper
    {
        public static IEnumerable<string> CreateNotifications(List<VisitedMailPieces> notifications, string greeting,
            IEnumerable<RmHostedAppConfigHomepageTickerMessage> tickerMessages, string firstName)
        {
            if (!string.IsNullOrWhiteSpace(greeting))
            {
                yield return string.IsNullOrWhiteSpace(firstName) ? greeting : $"{greeting}, {firstName}";
            }
            // Items with no estimated delivery or no date drop out because the lifted comparison
            // is false; only the date is compared, so an item due earlier today still shows.
            foreach (var item in (notifications ?? new List<VisitedMailPieces>()).Where(x => !x.IsDeleted && x.EstimatedDelivery?.Date?.Date >= DateTime.Today)
                .OrderBy(x => x.EstimatedDelivery.Date))
            {
                yield return CreateNotification(item, DateTime.Today);
            }
            foreach (var message in tickerMessages ?? Enumerable.Empty<RmHostedAppConfigHomepageTickerMessage>())
            {
                yield return message.Text;
            }
        }

        /// <summary>
        /// E.g. "Your parcel from Shop is due today between 9am and 11am".
        /// </summary>
        public static string CreateNotification(VisitedMailPieces item, DateTime today)
        {
            var delivery = item.EstimatedDelivery;
            // The date's Value is read unchecked, so callers must pass an item that has one. days
            // counts calendar days from today: due two days ahead gives 2, so the text is "on "
            // plus the weekday, day number and full month name in invariant English.
            int days = (delivery.Date.Value.Date - today).Days;
            string when = days == 0 ? "today" : days == 1 ? "tomorrow" : "on " + delivery.Date.Value.ToString("dddd d MMMM", CultureInfo.InvariantCulture);
            string from = HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(delivery.StartOfEstimatedWindow);
            string to = HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(delivery.EndOfEstimatedWindow);
            // The window is added only when both ends convert to non-empty text; otherwise the
            // line ends after the day.
            string window = string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) ? string.Empty : $" between {from} and {to}";
            // The user's alias names the item when set, else its mail piece id.
            string name = string.IsNullOrWhiteSpace(item.Alias) ? item.MailPieceId : item.Alias;
            return $"{name} is due {when}{window}";
        }
    }
}
