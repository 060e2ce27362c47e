/*
 * Formats DateTime values and date strings for display in fixed English forms. Every format uses
 * the invariant culture, so month and day names do not follow the device language. The AM/PM
 * marker is lower-cased.
 */
using System;
using System.Globalization;

namespace Library.SelveTor.Shared.Helper
{
	public static class DateHelper
	{
		/// <summary>
		/// Picks the English ordinal suffix from the day of the month alone. Days 11, 12 and 13 are
		/// not listed, so they fall through to "th". For example, 12 gives "th" while 22 gives
		/// "nd".
		/// </summary>
		public static string GetDaySuffix(DateTime dateTime)
		{
			switch (dateTime.Day)
			{
				case 1:
				case 21:
				case 31: return "st";
				case 2:
				case 22: return "nd";
				case 3:
				case 23: return "rd";
			}

			return "th";
		}

		public static string LongDateWithDaySuffix(this DateTime dateTime)
		{
			// "__" is a literal placeholder in the format string, replaced with the suffix after
			// formatting. The time uses "hh", so day 3 at 14:05 reads "... 3rd ..., 02:05 pm",
			// with a zero-padded 12-hour hour.
			return dateTime.ToString("dddd d__ MMMM, hh:mm", CultureInfo.InvariantCulture).Replace("__", GetDaySuffix(dateTime)) + " " + dateTime.ToString("tt", CultureInfo.InvariantCulture).ToLower();
		}

		/// <summary>
		/// A date written by the API or by the device ("2024-05-03T14:30:00") as "3 May 2024, 2:30pm";
		/// text that is not a date is returned as it is.
		/// </summary>
		public static string FormatDateAndTime(this string dateTime)
		{
			// The current culture is tried first, so an ambiguous day/month string is read the
			// device's way. Invariant parsing is only the fallback.
			if (!DateTime.TryParse(dateTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed)
				&& !DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				return dateTime;
			}
			// Unlike the other formats, no space goes before the am/pm marker here.
			return parsed.ToString("d MMMM yyyy, h:mm", CultureInfo.InvariantCulture) + parsed.ToString("tt", CultureInfo.InvariantCulture).ToLower();
		}

		public static string LongDateWithoutDaySuffix(DateTime dateTime)
		{
			return dateTime.ToString("dd MMMM yyyy h:mm", CultureInfo.InvariantCulture) + " " + dateTime.ToString("tt", CultureInfo.InvariantCulture).ToLower();
		}

		public static string LongDateDayNameFirstWithoutDaySuffix(DateTime dateTime)
		{
			return dateTime.ToString("dddd d MMMM, h:mm", CultureInfo.InvariantCulture) + " " + dateTime.ToString("tt", CultureInfo.InvariantCulture).ToLower();
		}

		/// <summary>
		/// A null value returns an empty string rather than throwing.
		/// </summary>
		public static string ShortDate(DateTime? dateTime)
		{
			if (dateTime != null && dateTime.HasValue)
			{
				return dateTime.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
			}

			return string.Empty;
		}
	}
}
