/*
 * Builds a label that starts with a smaller asterisk in the given color, followed by a space and
 * the text. The rest of the label is set in italic when the text matches the required-fields
 * caption.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.HelperGeneral
{
    public class MyAccountHelper
    {
        public static SpannableString PrefixAsteriskString(String text, Color color)
        {
            var asteriskString = "*";
            var spannableString = new SpannableString(asteriskString + " " + text);

            //// Add Asterisk
            spannableString.SetSpan(new ForegroundColorSpan(color), 0, asteriskString.Length,
                SpanTypes.ExclusiveExclusive);
            // The asterisk is drawn at 80% of the surrounding text size. Both spans cover only
            // index 0.
            spannableString.SetSpan(new RelativeSizeSpan(0.8f), 0, asteriskString.Length,
                SpanTypes.ExclusiveExclusive);

            // The match ignores case. For "Required fields" the full string "* Required fields"
            // has length 17, so the italic span runs from index 1 to 16.
            if (string.Equals(StringResource.required_fields, text, StringComparison.OrdinalIgnoreCase))
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Italic),
                    asteriskString.Length, spannableString.Length() - 1,
                    SpanTypes.ExclusiveExclusive);

            return spannableString;

        }
    }
}
