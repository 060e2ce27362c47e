/*
 * Turns a send API identifier into a sentence-case label, splitting words at underscores, hyphens
 * and lower-to-upper case changes.
 */
using System.Linq;
using System.Text;

namespace Library.SelveTor.Portable.Utils
{
    public static class SendAnItemHelper
    {
        /// <summary>
        /// An identifier of the send API as words: "smallParcel" and "SMALL_PARCEL" give "Small parcel".
        /// </summary>
        public static string FormatPackageFormatIdentifier(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return string.Empty;
            }
            var words = new StringBuilder();
            for (int i = 0; i < identifier.Length; i++)
            {
                char c = identifier[i];
                if (c == '_' || c == '-')
                {
                    c = ' ';
                }
                else if (i > 0 && char.IsUpper(c) && char.IsLower(identifier[i - 1]))
                {
                    // Only a capital right after a lower-case letter starts a word, so an
                    // all-capital "SMALL" stays whole.
                    words.Append(' ');
                }
                words.Append(c);
            }
            // Empty pieces from doubled or edge separators are dropped: "_small__parcel_" still
            // gives "Small parcel".
            string text = string.Join(" ", words.ToString().ToLowerInvariant().Split(' ').Where(x => x.Length > 0));
            // The text is empty when the identifier holds only separators, e.g. "__".
            return text.Length == 0 ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
