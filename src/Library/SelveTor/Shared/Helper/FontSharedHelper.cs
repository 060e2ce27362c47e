/*
 * Styles Android text widgets with three bundled font files. FontFile maps each FontFaceType onto
 * regular, medium or bold, and GetFontTypeFace loads each file once into a shared cache. The
 * SetWidgetStyle overloads set size in raw pixels, typeface and colour, then mark underlined or
 * bold parts with spans. Text is set after the style, and a null view is left alone.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// Applies the app's fonts, sizes (in pixels) and colours to widgets.
    /// </summary>
    public static class FontSharedHelper
    {
        private const string RegularFont = "fonts/selvetor_sans_regular.ttf";
        private const string MediumFont = "fonts/selvetor_sans_medium.ttf";
        private const string BoldFont = "fonts/selvetor_sans_bold.ttf";

        /// <summary>
        /// Keyed by font file path, not by face, so faces mapped to the same file, such as Bold and
        /// SemiBold, share one Typeface.
        /// </summary>
        private static readonly Dictionary<string, Typeface> typefaces = new();

        /// <summary>
        /// Faces not listed, Italic among them, fall to the regular file; the italic style is added
        /// afterwards in GetFontTypeFace.
        /// </summary>
        private static string FontFile(FontFaceType face) => face switch
        {
            FontFaceType.Bold or FontFaceType.RegularBold or FontFaceType.SemiBold or FontFaceType.Demibold
                or FontFaceType.IBM_Plex_Sans_Bold or FontFaceType.SelveTorSans_Bold => BoldFont,
            FontFaceType.Medium or FontFaceType.MediumItalic or FontFaceType.RMMedium or FontFaceType.SelveTorSans_Medium => MediumFont,
            _ => RegularFont
        };

        /// <summary>
        /// The typeface of a face, loaded once per font file.
        /// </summary>
        public static Typeface GetFontTypeFace(AssetManager assets, FontFaceType face)
        {
            string file = FontFile(face);
            if (!typefaces.TryGetValue(file, out var typeface))
            {
                typeface = Typeface.CreateFromAsset(assets, file);
                typefaces[file] = typeface;
            }
            // Italic uses the regular file and MediumItalic the medium file, each with an italic
            // style derived from it; that derived Typeface is created on every call, not cached.
            return face is FontFaceType.Italic or FontFaceType.MediumItalic ? Typeface.Create(typeface, TypefaceStyle.Italic) : typeface;
        }

        private static void ApplyStyle(AssetManager assets, TextView view, float size, FontFaceType face, Color textColor)
        {
            // Px takes size as device pixels, so callers convert from dp or sp themselves and the
            // user's font scale is not applied.
            view.SetTextSize(ComplexUnitType.Px, size);
            view.Typeface = GetFontTypeFace(assets, face);
            view.SetTextColor(textColor);
        }

        /// <summary>
        /// Sets text and style; underlinedText underlines only that part, else isUnderlined
        /// underlines the whole text.
        /// </summary>
        public static void SetWidgetStyle(AssetManager assets, TextView view, string text, float size, FontFaceType face, Color textColor,
            Color? backgroundColor = null, bool isUnderlined = false, string underlinedText = "")
        {
            if (view == null)
            {
                return;
            }
            ApplyStyle(assets, view, size, face, textColor);
            if (backgroundColor.HasValue)
            {
                view.SetBackgroundColor(backgroundColor.Value);
            }
            // Ordinal search for the first occurrence only, -1 when there is nothing to underline
            // or the part is absent: text "Read our terms" with underlinedText "terms" gives 9 and
            // a span from 9 to 14.
            int start = string.IsNullOrEmpty(underlinedText) || text == null ? -1 : text.IndexOf(underlinedText, StringComparison.Ordinal);
            if (start >= 0)
            {
                var spannable = new SpannableString(text);
                spannable.SetSpan(new UnderlineSpan(), start, start + underlinedText.Length, SpanTypes.ExclusiveExclusive);
                view.TextFormatted = spannable;
                // Returning here skips isUnderlined, so a found part wins over whole-text
                // underlining; an absent part falls through to it.
                return;
            }
            if (isUnderlined)
            {
                // Underlines through the paint flags rather than a span, so it covers the whole
                // text.
                view.PaintFlags |= PaintFlags.UnderlineText;
            }
            view.Text = text;
        }

        public static void SetWidgetStyle(AssetManager assets, TextView view, string text, float size, FontFaceType face, Color textColor, string boldText1, string boldText2)
        {
            SetWidgetStyleBoldArray(assets, view, text, size, face, textColor, new[] { boldText1, boldText2 });
        }

        /// <summary>
        /// Sets text and style, with the first occurrence of each of the given parts in bold.
        /// </summary>
        public static void SetWidgetStyleBoldArray(AssetManager assets, TextView view, string text, float size, FontFaceType face, Color textColor, string[] boldTexts)
        {
            if (view == null)
            {
                return;
            }
            ApplyStyle(assets, view, size, face, textColor);
            // Null text becomes empty so the spannable can still be built, and the null check
            // below then skips every search.
            var spannable = new SpannableString(text ?? string.Empty);
            foreach (string bold in boldTexts ?? Array.Empty<string>())
            {
                // Only the first match of each part is bolded; a null, empty or absent part is
                // passed over, and overlapping parts each get their own span.
                int start = string.IsNullOrEmpty(bold) || text == null ? -1 : text.IndexOf(bold, StringComparison.Ordinal);
                if (start >= 0)
                {
                    spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start + bold.Length, SpanTypes.ExclusiveExclusive);
                }
            }
            view.TextFormatted = spannable;
        }

        /// <summary>
        /// Buttons: medium face, or bold; the colour comes from a colour selector resource when
        /// given, else from textColor.
        /// </summary>
        public static void SetWidgetStyle(Context context, Button button, string text, float size, bool isTextBold = false, Color? textColor = null, int textSelectorId = 0)
        {
            if (button == null)
            {
                return;
            }
            button.Text = text;
            button.SetTextSize(ComplexUnitType.Px, size);
            button.Typeface = GetFontTypeFace(context.Assets, isTextBold ? FontFaceType.Bold : FontFaceType.Medium);
            // A selector resource id takes priority over textColor, with 0 meaning none; when
            // neither is given the button keeps its current colour.
            if (textSelectorId != 0)
            {
                // The colour state list gives a colour per button state, resolved against the
                // context's theme.
                button.SetTextColor(context.Resources.GetColorStateList(textSelectorId, context.Theme));
            }
            else if (textColor.HasValue)
            {
                button.SetTextColor(textColor.Value);
            }
        }
    }
}
