/*
 * Pulls a reference number out of OCR-recognised text. The text is split into word-like runs, and
 * each run is cut at its first apostrophe. The first 13-character run that
 * TrackingHelper.IsValidReferenceNumberForOCR accepts is returned, otherwise an empty string.
 */
using Library.SelveTor.Portable.Utils;
using System.Linq;
using System.Text.RegularExpressions;

namespace Library.SelveTor.Shared.Helper
{
    public class OCRHelper
    {
        public static string GetReferenceNumber(string ocrText)
        {
            if (string.IsNullOrWhiteSpace(ocrText))
            {
                return string.Empty;
            }

            // The pattern can match empty runs between word boundaries, which is why blanks are
            // filtered out. Apostrophes are allowed in a match so that TrimNewLines can split on
            // them.
            var words = Regex.Matches(ocrText, @"\b[\w']*\b").OfType<Match>().Where(match => !string.IsNullOrWhiteSpace(match.Value)).Select(match => TrimNewLines(match.Value));

            if (words != null && words.Count() > 0)
            {
                var wordsArray = words.ToArray();

                if(wordsArray != null && wordsArray.Length > 0)
                {
                    foreach(var word in wordsArray)
                    {
                        // The length is checked before the validator, so only 13-character words
                        // reach it. The first one that passes wins, and later candidates are
                        // ignored.
                        if (word.Length == 13 && TrackingHelper.IsValidReferenceNumberForOCR(word))
                        {
                            return word;
                        }
                    }
                }

            }

            return string.Empty;
        }

        private static string TrimNewLines(string word)
        {
            if (!string.IsNullOrWhiteSpace(word))
            {
                // For example, "AB12'CD" becomes "AB12". Only the part before the first apostrophe
                // is kept.
                var indexOfManyPastedTogetherRows = word.IndexOf('\'');

                if (indexOfManyPastedTogetherRows != -1)
                    word = word?.Substring(0, indexOfManyPastedTogetherRows);
            }

            return word;
        }
    }
}
