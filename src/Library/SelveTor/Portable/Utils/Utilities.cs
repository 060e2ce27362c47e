using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Text rules of the app: email and UK postcode checks and clean-ups.
    /// </summary>
    public static class Utilities
    {
        public const string RegistrationEmailRegex = @"^[A-Za-z0-9._%+'\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$";

        /// <summary>
        /// UK postcodes, with or without the space before the inward part, e.g. "N1 4AN", "EH11AA".
        /// </summary>
        public const string UkPostcodeRegex = @"^(GIR ?0AA|[A-PR-UWYZ]([0-9]{1,2}|[A-HK-Y][0-9]{1,2}|[0-9][A-HJKPSTUW]|[A-HK-Y][0-9][ABEHMNPRVWXY]) ?[0-9][ABD-HJLNP-UW-Z]{2})$";

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), RegistrationEmailRegex);
        }

        public static bool IsValidPostcode(string postcode)
        {
            return !string.IsNullOrWhiteSpace(postcode) && Regex.IsMatch(postcode.Trim(), UkPostcodeRegex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Upper case, letters and digits only, with one space before the last three characters:
        /// " n1-4an " gives "N1 4AN".
        /// </summary>
        public static string FormatAndRemoveInvalidCharactersFromPostCode(string postcode)
        {
            if (string.IsNullOrEmpty(postcode))
            {
                return postcode;
            }
            string compact = new string(postcode.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            return compact.Length > 4 ? compact[..^3] + " " + compact[^3..] : compact;
        }

        public static string RemoveMultipleSpaces(string text)
        {
            return text == null ? null : Regex.Replace(text, " {2,}", " ");
        }

        /// <summary>
        /// Trademark signs the server sends escaped or as entities become the signs themselves.
        /// </summary>
        public static string ReplaceUnicodeTrademarks(this string text)
        {
            return text?.Replace("\\u00AE", "®").Replace("\\u00ae", "®").Replace("&reg;", "®")
                .Replace("\\u2122", "™").Replace("&trade;", "™");
        }

        /// <summary>
        /// "Letter", "Letter and Parcel", "Letter, Parcel and Packet".
        /// </summary>
        public static string GetListOfItemTypesForRedelivery(List<string> itemTypes)
        {
            if (itemTypes == null || itemTypes.Count == 0)
            {
                return string.Empty;
            }
            return itemTypes.Count == 1 ? itemTypes[0] : string.Join(", ", itemTypes.Take(itemTypes.Count - 1)) + " and " + itemTypes[^1];
        }
    }
}
