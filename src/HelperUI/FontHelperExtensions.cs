/*
 * Two extension forms of FontHelper.SetStyle, one called on the context and one on the text view,
 * each passing its arguments straight through.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Library.SelveTor.Portable.Enums;

namespace SelveTor.Droid.HelperUI
{
    /// <summary>
    /// FontHelper.SetStyle called on the context or on the text view itself.
    /// </summary>
    public static class FontHelperExtensions
    {
        /// <summary>
        /// This form passes no underlinedText to FontHelper.SetStyle.
        /// </summary>
        public static void SetStyle(this Context context, TextView view, string text, FontSizeType fontSizeType, FontFaceType fontFaceType, Color colorHexCode, Color? backgroundColor = null, bool isUnderlined = false)
        {
            FontHelper.SetStyle(context, view, text, fontSizeType, fontFaceType, colorHexCode, backgroundColor, isUnderlined);
        }

        /// <summary>
        /// underlinedText defaults to an empty string and is passed on together with isUnderlined.
        /// </summary>
        public static void SetStyle(this TextView view, Context context, string text, FontSizeType fontSizeType, FontFaceType fontFaceType, Color colorHexCode, Color? backgroundColor = null, bool isUnderlined = false, string underlinedText = "")
        {
            FontHelper.SetStyle(context, view, text, fontSizeType, fontFaceType, colorHexCode, backgroundColor, isUnderlined, underlinedText);
        }
    }
}
