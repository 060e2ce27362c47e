using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// Reads the customer service opening hours: whether it is open now, today's hours and the
    /// holiday periods, with times shown in 12-hour form ("8am", "5:30pm").
    /// </summary>
    public static class HelpOpeningHoursHelper
    {
        /// <summary>
        /// How long before closing the status becomes "closes soon".
        /// </summary>
        public static readonly TimeSpan ClosesSoonWindow = TimeSpan.FromMinutes(30);

        private const string DateFormat = "yyyy-MM-dd";

        public static HelpOpeningHourResponseModel HelpOpeningHourInstance { get; set; }

        private static HelpHolidayPeriod FirstHolidayPeriod => HelpOpeningHourInstance?.HolidayPeriods?.FirstOrDefault();

        private static DateTime? ParseDate(string value)
        {
            return DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
        }

        private static TimeSpan? ParseTime(string value)
        {
            return TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time) ? time : null;
        }

        private static bool IsWithin(DateTime day, string from, string to)
        {
            return ParseDate(from) is DateTime start && ParseDate(to) is DateTime end && day >= start && day <= end;
        }

        public static bool IsCurrentDateWithinHolidaySeason()
        {
            return HelpOpeningHourInstance?.HolidayPeriods?.Any(x => IsWithin(DateTime.Today, x.StartDate, x.EndDate)) == true;
        }

        public static bool IsCurrentDateWithinDisplayPeriod()
        {
            return FirstHolidayPeriod != null && IsWithin(DateTime.Today, FirstHolidayPeriod.DisplayStartDate, FirstHolidayPeriod.DisplayEndDate);
        }

        /// <summary>
        /// The first holiday period's title followed by a space, e.g. "Christmas ".
        /// </summary>
        public static string GetHolidayHoursTitleString()
        {
            return string.IsNullOrEmpty(FirstHolidayPeriod?.Title) ? string.Empty : FirstHolidayPeriod.Title + " ";
        }

        public static List<HelpHolidayDay> GetHolidayPeriodDisplayDates(HelpHolidayPeriod period)
        {
            return period?.Days?.OrderBy(x => ParseDate(x.Day) ?? DateTime.MaxValue).ToList();
        }

        /// <summary>
        /// The day in the given format, or null when it is not a date.
        /// </summary>
        public static string ConvertToSpecifiedDateFormat(string day, string format)
        {
            return ParseDate(day)?.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "08:00" gives "8am", "17:30" gives "5:30pm", "12:00" gives "12pm"; anything else gives "".
        /// </summary>
        public static string ConvertTo12HourTimeFormat(string time)
        {
            if (ParseTime(time) is not TimeSpan value)
            {
                return string.Empty;
            }
            int hour = value.Hours % 12 == 0 ? 12 : value.Hours % 12;
            string minutes = value.Minutes == 0 ? string.Empty : ":" + value.Minutes.ToString("00");
            return hour + minutes + (value.Hours < 12 ? "am" : "pm");
        }

        public static bool IsTodaysDate(string day) => ParseDate(day) == DateTime.Today;

        /// <summary>
        /// Today's hours: a holiday day of the season when one is listed for today, else the
        /// normal hours of today's day of the week. Null From/To means closed.
        /// </summary>
        private static HelpOpeningTimes GetTodayHours(bool isHolidaySeason)
        {
            if (isHolidaySeason)
            {
                var holidayDay = HelpOpeningHourInstance?.HolidayPeriods?.SelectMany(x => x.Days ?? new List<HelpHolidayDay>()).FirstOrDefault(x => IsTodaysDate(x.Day));
                if (holidayDay != null)
                {
                    return string.Equals(holidayDay.Status, StringResource.closed, StringComparison.OrdinalIgnoreCase) ? new HelpOpeningTimes() : holidayDay;
                }
            }
            var normalHours = HelpOpeningHourInstance?.NormalHours;
            return DateTime.Today.DayOfWeek switch
            {
                DayOfWeek.Saturday => normalHours?.Saturday,
                DayOfWeek.Sunday => normalHours?.Sunday,
                _ => normalHours?.Weekday
            };
        }

        /// <summary>
        /// StringResource.open_now, closes_soon (within ClosesSoonWindow of closing) or closed_now.
        /// </summary>
        public static string GetCustomerExperienceCentreStatus(bool isHolidaySeason)
        {
            var hours = GetTodayHours(isHolidaySeason);
            var now = DateTime.Now.TimeOfDay;
            if (ParseTime(hours?.From) is not TimeSpan from || ParseTime(hours?.To) is not TimeSpan to || now < from || now >= to)
            {
                return StringResource.closed_now;
            }
            return to - now <= ClosesSoonWindow ? StringResource.closes_soon : StringResource.open_now;
        }

        /// <summary>
        /// "Today: 8am to 2pm", or "Today: Closed".
        /// </summary>
        public static string GetTodayOpeningHourString()
        {
            return "Today: " + FormatHours(GetTodayHours(true));
        }

        /// <summary>
        /// The normal hours of "weekday", StringResource.saturday or StringResource.sunday, e.g.
        /// "Monday to Friday: 8am to 6pm".
        /// </summary>
        public static string GetNormaOpeningHourString(string day)
        {
            var normalHours = HelpOpeningHourInstance?.NormalHours;
            if (string.Equals(day, StringResource.saturday, StringComparison.OrdinalIgnoreCase))
            {
                return StringResource.saturday + ": " + FormatHours(normalHours?.Saturday);
            }
            if (string.Equals(day, StringResource.sunday, StringComparison.OrdinalIgnoreCase))
            {
                return StringResource.sunday + ": " + FormatHours(normalHours?.Sunday);
            }
            return "Monday to Friday: " + FormatHours(normalHours?.Weekday);
        }

        private static string FormatHours(HelpOpeningTimes hours)
        {
            return ParseTime(hours?.From) == null || ParseTime(hours?.To) == null
                ? StringResource.closed
                : ConvertTo12HourTimeFormat(hours.From) + " to " + ConvertTo12HourTimeFormat(hours.To);
        }
    }
}
