using System.Text.RegularExpressions;

namespace Library.SelveTor.Portable.Helpers
{
    /// <summary>
    /// Cleans what is typed into the find-address-by-postcode search.
    /// </summary>
    public static class FindAddressPostcodeHelper
    {
        /// <summary>Letters, digits and single spaces only, in capitals: " te1-1st " gives "TE11ST".</summary>
        public static string FilterAddressOfInvalidCharacters(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            return Regex.Replace(Regex.Replace(text, "[^A-Za-z0-9 ]", string.Empty), " {2,}", " ").Trim().ToUpperInvariant();
        }
    }
}
