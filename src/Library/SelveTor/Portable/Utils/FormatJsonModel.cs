using System;
using System.Globalization;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>Dates of the API as the app shows them.</summary>
    public static class FormatJsonModel
    {
        /// <summary>"2024-05-14T10:42:00" gives "Tuesday 14 May 2024, 10:42am"; text that is not a date is kept.</summary>
        public static string FormatDayDateHour2(string dateTime)
        {
            if (string.IsNullOrWhiteSpace(dateTime))
            {
                return string.Empty;
            }
            var english = CultureInfo.GetCultureInfo("en-GB");
            return DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
                ? parsed.ToString("dddd d MMMM yyyy, ", english) + parsed.ToString("h:mmtt", english).ToLowerInvariant()
                : dateTime;
        }
    }
}
