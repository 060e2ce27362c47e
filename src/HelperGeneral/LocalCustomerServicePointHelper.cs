/*
 * Decides from a point's weekly opening hours whether it is open at a given moment and builds the
 * matching status texts. It also converts a point into an OfficeLocation through a JSON round
 * trip. Day rows are matched by weekday name and times are parsed as hh:mm, and every status
 * decision rests on those two helpers.
 */
using System;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Whether the nearest customer service point is open, and the point as a services near you
    /// office for the result screen.
    /// </summary>
    public static class LocalCustomerServicePointHelper
    {
        /// <summary>
        /// Status is true while the point is open. StatusText is open_now, closes_soon or
        /// closed_now; StatusTimes is "8am - 6pm", "Closes 6pm" or "Opens Monday 8am".
        /// </summary>
        public class OfficeStatus
        {
            public bool Status { get; set; }

            public string StatusText { get; set; }

            public string StatusTimes { get; set; }
        }

        public static OfficeStatus GetOfficeStatus(CustomerServicePointModel model) => GetOfficeStatus(model, DateTime.Now);

        public static OfficeStatus GetOfficeStatus(CustomerServicePointModel model, DateTime now)
        {
            var today = Hours(model, now.DayOfWeek);
            // Open means From <= now < To; at exactly the closing minute the point already counts
            // as closed.
            if (today != null && now.TimeOfDay >= Time(today.From) && now.TimeOfDay < Time(today.To))
            {
                // Example: with To at 18:00 and now at 17:40, 20 minutes are left; if that is
                // within ClosesSoonWindow, the times read Closes 6pm.
                bool closesSoon = Time(today.To) - now.TimeOfDay <= HelpOpeningHoursHelper.ClosesSoonWindow;
                return new OfficeStatus
                {
                    Status = true,
                    StatusText = closesSoon ? StringResource.closes_soon : StringResource.open_now,
                    StatusTimes = closesSoon ? "Closes " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(today.To)
                        : HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(today.From) + " - " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(today.To)
                };
            }
            // Searches today and the next seven days for the next opening. Day 0 counts only if it
            // opens later today, so when today's opening has passed, the same weekday a week on is
            // still reached.
            for (int days = 0; days <= 7; days++)
            {
                var day = now.Date.AddDays(days);
                var hours = Hours(model, day.DayOfWeek);
                if (hours != null && (days > 0 || now.TimeOfDay < Time(hours.From)))
                {
                    // Example: on a Saturday evening with Monday hours from 08:00 and none on
                    // Sunday, days is 2 and the text is Opens Monday 8am.
                    string when = days == 0 ? string.Empty : days == 1 ? "tomorrow " : day.DayOfWeek + " ";
                    return new OfficeStatus { StatusText = StringResource.closed_now, StatusTimes = "Opens " + when + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(hours.From) };
                }
            }
            // No weekday has usable hours, so no opening time is shown.
            return new OfficeStatus { StatusText = StringResource.closed_now, StatusTimes = string.Empty };
        }

        /// <summary>
        /// The point has the shape of a services near you office.
        /// </summary>
        public static OfficeLocation LocalToServicesNearYouModel(CustomerServicePointModel model)
        {
            return JsonHelper.Deserialize<OfficeLocation>(JsonHelper.Serialize(model));
        }

        private static CustomerServicePointOpeningHours Hours(CustomerServicePointModel model, DayOfWeek day)
        {
            // Rows missing From or To are skipped, so such a row reads as closed that day.
            return model?.OpeningHours?.FirstOrDefault(x => string.Equals(x.Day, day.ToString(), StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrEmpty(x.From) && !string.IsNullOrEmpty(x.To));
        }

        private static TimeSpan Time(string value)
        {
            // A time that is not in hh:mm form becomes zero, that is, midnight.
            return TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time) ? time : TimeSpan.Zero;
        }
    }
}
