using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Rules of the services near you locations: the postbox type codes, the opening or collection
    /// message of a location at a time, and distances in miles.
    /// </summary>
    public static class ServicesNearYouHelper
    {
        public const string PostboxType = "PB";
        public const string PriorityPostboxType = "PBP";
        public const string ParcelPostboxType = "PL";

        public static bool IsPostbox(string type) => string.Equals(type, PostboxType, StringComparison.OrdinalIgnoreCase);

        public static bool IsPostboxPriority(string type) => string.Equals(type, PriorityPostboxType, StringComparison.OrdinalIgnoreCase);

        public static bool IsParcelPostbox(string type) => string.Equals(type, ParcelPostboxType, StringComparison.OrdinalIgnoreCase);

        /// <summary>The address lines, town and postcode that are set, joined by the separator.</summary>
        public static string GetAddress(OfficeLocation office, string separator)
        {
            var details = office?.OfficeDetails;
            return string.Join(separator, new[] { details?.Address1, details?.Address2, details?.Address3, details?.Town, details?.Postcode }.Where(x => !string.IsNullOrWhiteSpace(x)));
        }

        /// <summary>E.g. 0.35 gives "0.4 miles".</summary>
        public static string GetDistanceFormatted(double miles)
        {
            return string.Format(StringResource.n_miles, Math.Round(miles, 1).ToString("0.0", CultureInfo.InvariantCulture));
        }

        public static (string message, ServicesNearYouOpeningType locationType, string time, string CollectionTimeCovidMessage) GetOpeningMessageAndTime(OfficeLocation office)
        {
            return GetOpeningMessageAndTime(office, DateTime.Now);
        }

        /// <summary>
        /// Postboxes: "Collecting today" with the last collection while today's is still to come,
        /// else "Collected today" (or "No collection today") with the next one. Offices: "Open now"
        /// or, within half an hour of closing, "Closes soon", with the closing time; else "Closed
        /// now" with the next opening ("Opens tomorrow 9am").
        /// </summary>
        public static (string message, ServicesNearYouOpeningType locationType, string time, string CollectionTimeCovidMessage) GetOpeningMessageAndTime(OfficeLocation office, DateTime now)
        {
            if (IsPostbox(office?.Type) || IsPostboxPriority(office?.Type) || IsParcelPostbox(office?.Type))
            {
                TimeSpan? Collection(DayOfWeek day) => ParseTime(office.CollectionTimes?.FirstOrDefault(x => IsDay(x.Day, day))?.Time);
                var today = Collection(now.DayOfWeek);
                if (today > now.TimeOfDay)
                {
                    return (StringResource.collecting_today, ServicesNearYouOpeningType.Open, string.Format(StringResource.last_collection_x, ToClock(today.Value)), StringResource.collection_times_may_change_);
                }
                string next = Next(now, Collection);
                return (today.HasValue ? StringResource.collected_today : StringResource.no_collection_today, ServicesNearYouOpeningType.Closed,
                    next == null ? string.Empty : string.Format(StringResource.next_collection_x, next), StringResource.collection_times_may_change_);
            }
            OfficeOpeningHours Hours(DayOfWeek day) => office?.OpeningHours?.FirstOrDefault(x => IsDay(x.Day, day) && ParseTime(x.From).HasValue && ParseTime(x.To).HasValue);
            var hours = Hours(now.DayOfWeek);
            if (hours != null && now.TimeOfDay >= ParseTime(hours.From) && now.TimeOfDay < ParseTime(hours.To))
            {
                var closes = ParseTime(hours.To).Value;
                bool soon = closes - now.TimeOfDay <= TimeSpan.FromMinutes(30);
                return (soon ? StringResource.closes_soon : StringResource.open_now, soon ? ServicesNearYouOpeningType.ClosesSoon : ServicesNearYouOpeningType.Open,
                    string.Format(StringResource.closes_x, ToClock(closes)), null);
            }
            string opens = Next(now, day => ParseTime(Hours(day)?.From));
            return (StringResource.closed_now, ServicesNearYouOpeningType.Closed, opens == null ? string.Empty : string.Format(StringResource.opens_x, opens), null);
        }

        /// <summary>The days of the week from Monday with their times ("9am - 5:30pm", "5:30pm"), or null on a closed day.</summary>
        public static List<(DayOfWeek day, string times)> GetWeekTimes(OfficeLocation office)
        {
            bool postbox = IsPostbox(office?.Type) || IsPostboxPriority(office?.Type) || IsParcelPostbox(office?.Type);
            return Enumerable.Range(1, 7).Select(i => (DayOfWeek)(i % 7)).Select(day =>
            {
                if (postbox)
                {
                    var time = ParseTime(office.CollectionTimes?.FirstOrDefault(x => IsDay(x.Day, day))?.Time);
                    return (day, time.HasValue ? ToClock(time.Value) : null);
                }
                var hours = office?.OpeningHours?.FirstOrDefault(x => IsDay(x.Day, day));
                var (from, to) = (ParseTime(hours?.From), ParseTime(hours?.To));
                return (day, from.HasValue && to.HasValue ? ToClock(from.Value) + " - " + ToClock(to.Value) : null);
            }).ToList();
        }

        /// <summary>"9am", "5:30pm", "12pm".</summary>
        public static string ToClock(TimeSpan time)
        {
            int hour = time.Hours % 12 == 0 ? 12 : time.Hours % 12;
            return (time.Minutes == 0 ? hour.ToString(CultureInfo.InvariantCulture) : $"{hour}:{time.Minutes:00}") + (time.Hours < 12 ? "am" : "pm");
        }

        /// <summary>The next time after now that a day gives: "9am" today, "tomorrow 9am", "Monday 9am".</summary>
        private static string Next(DateTime now, Func<DayOfWeek, TimeSpan?> timeOfDay)
        {
            for (int days = 0; days <= 7; days++)
            {
                var day = now.Date.AddDays(days);
                var time = timeOfDay(day.DayOfWeek);
                if (time.HasValue && (days > 0 || time > now.TimeOfDay))
                {
                    return (days == 0 ? string.Empty : days == 1 ? StringResource.tomorrow + " " : day.DayOfWeek + " ") + ToClock(time.Value);
                }
            }
            return null;
        }

        private static bool IsDay(string name, DayOfWeek day) => string.Equals(name, day.ToString(), StringComparison.OrdinalIgnoreCase);

        private static TimeSpan? ParseTime(string value)
        {
            return TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time) ? time : null;
        }
    }
}
