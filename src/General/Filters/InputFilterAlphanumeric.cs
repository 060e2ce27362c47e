using Android.Text;
using Java.Lang;
using System.Text.RegularExpressions;

namespace SelveTor.Droid.General.Filters
{
    public class InputFilterAlphanumeric : Java.Lang.Object, IInputFilter
    {
        /// <summary>
        /// The whole inserted chunk is accepted or rejected as one. Pasting "ab!" inserts nothing,
        /// not "ab".
        /// </summary>
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            if (isAlphaNumeric(source.ToString()))
            {
                return source;
            }
            else
            {
                return new Java.Lang.String(string.Empty);
            }
        }

        /**
         * Check that the sequence is alphanumeric string(letters, spaces and numbers) from start to finish of sequence string.
         *
         * @param s Sequence for check.
         * @return true - sequence is alphanumeric string, false - sequence isn't alphanumeric string.
         */
        private bool isAlphaNumeric(string s)
        {
            // Any character outside ASCII letters, digits and space makes the whole string fail,
            // so accented letters are rejected.
            Regex maPattern = new Regex("[^a-zA-Z0-9 ]");
            return !maPattern.IsMatch(s);
        }
    }
}
