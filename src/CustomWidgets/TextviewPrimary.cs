/*
 * Extends TextView with helpers that turn plain or lightly marked-up strings into styled,
 * clickable spannable text. Each public setter first applies a font through FontHelper, then
 * builds a SpannableString with colour, bold, underline, image or clickable ranges. Where spans
 * must react to taps, it installs LinkMovementMethod. Links either run a supplied action or open a
 * URL through LinkHelper with the stored context cast to an Activity, so that context must be an
 * Activity when a link is tapped. GetUrlLinksSpannable parses [label](url) markup, and
 * GetSpannableStringWithImage swaps a text tag for a drawable.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Uri = Android.Net.Uri;

namespace SelveTor.Droid.CustomWidgets
{
    public class TextviewPrimary : TextView
    {
        /// <summary>
        /// Clickable span used for link ranges in SetTextLink, SetTextBracketsAction and
        /// GetUrlLinksSpannable. Tapping it runs the stored action, and drawing it keeps the base
        /// link look but forces the given link colour.
        /// </summary>
        private class LinkAction : ClickableSpan
        {
            private readonly Color link;
            private readonly Action action;

            public LinkAction(Color link, Action action)
            {
                this.link = link;
                this.action = action;
            }

            public override void OnClick(View widget)
            {
                action?.Invoke();
            }

            public override void UpdateDrawState(TextPaint ds)
            {
                // The base call applies the default link style, including underline; the colour is
                // overwritten afterwards so the given colour wins.
                base.UpdateDrawState(ds);
                ds.Color = link;
            }
        }

        private Context context;
        /// <summary>
        /// Runtime constructor for wrapping an existing Java object; it neither stores a context
        /// nor applies BasicStyle.
        /// </summary>
        protected TextviewPrimary(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TextviewPrimary(Context context) : base(context)
        {
            this.context = context;
            BasicStyle();
        }

        public TextviewPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            BasicStyle();
        }

        public TextviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
            BasicStyle();
        }

        public TextviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr,
            defStyleRes)
        {
            this.context = context;
            BasicStyle();
        }

        private void BasicStyle()
        {
            SetAllCaps(false);
            // SetPadding takes raw pixels, so this is 8px on every side regardless of density;
            // line spacing uses a 1.2 multiplier with no extra space.
            SetPadding(8, 8, 8, 8);
            SetLineSpacing(0f, 1.2f);
        }

        /// <summary>
        /// Undoes BasicStyle with zero padding and a plain 1.0 line-spacing multiplier.
        /// </summary>
        public void RemoveBasicStyle()
        {
            SetPadding(0, 0, 0, 0);
            SetLineSpacing(0, 1);
        }

        private ColorStateList CrerateTextSelector(Color normal, Color pressed)
        {
            // ColorStateList picks the first state set that matches, and the empty set matches
            // everything, so the pressed entry must stay first or the pressed colour would never
            // show.
            int[][] states =
            {
                new[] { Android.Resource.Attribute.StatePressed },
                new int[] { }
            };

            int[] colors = { pressed, normal };

            return new ColorStateList(states, colors);
        }

        private void SetDefaultFont(Color normal, FontSizeType? size = null)
        {
            // Falls back to Size_Six with the medium face when no size is given.
            FontHelper.SetStyle(context, this, null,
                size ?? FontSizeType.Size_Six, FontFaceType.SelveTorSans_Medium, normal
            );
        }

        public void SetTextLink(string text, Action action)
        {
            SetTextLink(text,
                ColorHelper.RedHexD40918,
                ColorHelper.LightRedHexE14D55,
                action, isUnderlined: true);
        }

        public void SetTextLink(string text, Color normal, Color link, HyperlinkHelper hyperlink,
            FontSizeType? fontSize = null)
        {
            SetTextLink(text, normal, link, new HyperlinkHelper[] { hyperlink }, null, null, fontSize);
        }

        public void SetTextLink(string text, Color normal, Color link, HyperlinkHelper hyperlink, string boldText,
            string boldText2 = null, FontSizeType? fontSize = null)
        {
            SetTextLink(text, normal, link, new[] { hyperlink }, boldText, boldText2, fontSize);
        }

        /// <summary>
        /// Set a string style color in a TextView text. 
        /// </summary>
        /// <param name="text">Target string text</param>
        /// <param name="textColor">Color</param>
        /// <param name="coloredText">String to be colored</param>
        /// <param name="bold">Set text bold</param>
        /// <param name="ignoreCase">Ignore string case</param>
        public void SetStringStyleColor(string text, Color textColor, string coloredText, bool bold = false, bool ignoreCase = false)
        {
            // Does nothing when either string is empty. Only the first occurrence of coloredText
            // is styled, and if it is absent the current text is left untouched because the method
            // returns before SetText.
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(coloredText))
            {
                int startIndex;

                if (ignoreCase)
                {
                    startIndex = text.IndexOf(coloredText, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    startIndex = text.IndexOf(coloredText, StringComparison.Ordinal);
                }

                var ss = new SpannableString(text);

                if (startIndex == -1)
                {
                    return;
                }

                ss.SetSpan(new ForegroundColorSpan(textColor), startIndex, startIndex + coloredText.Length,
                       SpanTypes.ExclusiveExclusive);

                if (bold)
                {
                    ss.SetSpan(new StyleSpan(TypefaceStyle.Bold), startIndex, startIndex + coloredText.Length,
                        SpanTypes.ExclusiveExclusive);
                }

                SetText(ss, BufferType.Spannable);
            }
        }

        public void SetServiceMessageText(string text, Color normal, FontSizeType? fontSize = null, bool isBold = false)
        {
            if (fontSize.HasValue)
            {
                SetDefaultFont(normal, fontSize);
            }
            else
            {
                SetDefaultFont(normal);
            }

            if (string.IsNullOrEmpty(text))
            {
                Text = string.Empty;
                return;
            }

            // Matches **word** pairs whose inside holds no asterisk, capturing the inner text as
            // group 1.
            var regex = new Regex(@"\*\*([^*]+)\*\*");

            var boldedMatches = regex.Matches(text);

            // With isBold, every "**" is stripped and each captured phrase is bolded where it
            // first occurs in the stripped text. For example, "Pay **now** or **later**" becomes
            // "Pay now or later", with bold spans 4–7 and 11–16.
            if (boldedMatches != null && boldedMatches.Any() && isBold)
            {
                string plainText = text.Replace("**", "");

                SpannableString spannable = new SpannableString(plainText);

                foreach (Match match in boldedMatches)
                {
                    try
                    {
                        string boldedText = match.Groups[1].Value;

                        if (!string.IsNullOrWhiteSpace(boldedText))
                        {
                            int start = plainText.IndexOf(boldedText, StringComparison.Ordinal);
                            spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start + boldedText.Length,
                                SpanTypes.ExclusiveExclusive);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing span is reported and skipped so the remaining matches still
                        // get styled.
                        SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(SetServiceMessageText));
                    }
                }

                SetText(spannable, BufferType.Spannable);
            }
            else if (boldedMatches != null && boldedMatches.Any() && !isBold)
            {
                // Without isBold, the markers are stripped and no bold is applied.
                Text = text.Replace("**", "");
            }
            else
            {
                // No ** pairs were found, so the text is used as given, including any lone
                // asterisks.
                Text = text;
            }
        }

        /// <summary>
        /// Main link builder behind the HyperlinkHelper overloads. Each item's start and length are
        /// passed as the span's start and end offsets, so length acts as an exclusive end index,
        /// and an item is skipped unless start &lt; length.
        /// </summary>
        public void SetTextLink(string text, Color normal, Color link, HyperlinkHelper[] linkArray, string boldText = null,
            string boldText2 = null, FontSizeType? fontSize = null, string tagForImage = null, int imageId = 0,
            Action imageAction = null)
        {
            if (fontSize.HasValue)
            {
                SetDefaultFont(normal, fontSize);
            }
            else
            {
                SetDefaultFont(normal);
            }

            if (string.IsNullOrEmpty(text))
            {
                Text = string.Empty;
            }
            else
            {
                // A transparent highlight stops a tapped link range from flashing a selection
                // colour.
                SetHighlightColor(Color.Transparent);

                // Runs before the spannable is built, so image tag, bold text and hyperlink
                // offsets are all applied to the replaced text.
                text = Utilities.ReplaceUnicodeTrademarks(text);

                var spannable = new SpannableString(text);

                // The image tag is replaced only when both a tag and a positive drawable id are
                // given.
                if (!string.IsNullOrEmpty(tagForImage) && imageId > 0)
                {
                    spannable = GetSpannableStringWithImage(spannable, text, imageId, tagForImage, true, imageAction);
                }

                if (linkArray is { Length: > 0 })
                {
                    foreach (HyperlinkHelper item in linkArray)
                    {
                        if (item != null && item.start < item.length)
                        {
                            // The closure captures item, so each link runs its own action or else
                            // opens its own url through the context, which must be an Activity.
                            spannable.SetSpan(new LinkAction(link, () =>
                            {
                                if (item.action != null)
                                {
                                    item.action?.Invoke();
                                }
                                else
                                {
                                    LinkHelper.OpenUrl((Android.App.Activity)context, item.url);
                                }
                            }), item.start, item.length, SpanTypes.ExclusiveExclusive);

                            spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), item.start, item.length,
                                SpanTypes.ExclusiveExclusive);
                        }
                    }

                    // Bold phrases are applied only inside the link branch and only at their first
                    // occurrence; this block handles one phrase, the next block handles two.
                    if (!string.IsNullOrEmpty(boldText) && string.IsNullOrEmpty(boldText2))
                    {
                        int start = text.IndexOf(boldText, StringComparison.Ordinal);

                        spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start + boldText.Length,
                            SpanTypes.ExclusiveExclusive);
                    }

                    if (!string.IsNullOrEmpty(boldText) && !string.IsNullOrEmpty(boldText2))
                    {
                        int start1 = text.IndexOf(boldText, StringComparison.Ordinal);
                        int start2 = text.IndexOf(boldText2, StringComparison.Ordinal);

                        spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start1, start1 + boldText.Length,
                            SpanTypes.ExclusiveExclusive);
                        spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start2, start2 + boldText2.Length,
                            SpanTypes.ExclusiveExclusive);
                    }

                    if (spannable == null)
                    {
                        Text = text;
                    }
                    else
                    {
                        // LinkMovementMethod is what forwards taps to ClickableSpan ranges;
                        // without it, links render but do nothing.
                        MovementMethod = LinkMovementMethod.Instance;
                        SetText(spannable, BufferType.Spannable);
                    }
                }
                else
                {
                    // With no links, the plain string is set, so no span built above is shown.
                    Text = text;
                }
            }
        }

        private SpannableString GetSpannableStringWithImage(SpannableString spannable, string text, int imageId, string tagForImage, bool isBottomAligned = false,
            Action imageAction = null)
        {
            // ImageSpan sizes itself from these bounds, here the drawable's minimum width and
            // height.
            var drawable = ContextCompat.GetDrawable(context, imageId);
            drawable?.SetBounds(0, 0, drawable.MinimumWidth, drawable.MinimumHeight);

            if (tagForImage != null)
            {
                int indexOfTag1 = text.IndexOf(tagForImage, StringComparison.Ordinal);

                // Only the first occurrence of the tag is replaced. For example, "Tap [i] here"
                // with tag "[i]" splits into "Tap " and " here", so firstPart is 4 and the image
                // covers offsets 4–7, hiding the tag characters.
                if (indexOfTag1 >= 0 && indexOfTag1 < text.Length && drawable != null)
                {
                    string[] wordArray = text.Split(tagForImage);

                    if (wordArray.Length > 1)
                    {
                        int firstPart = wordArray[0].Length;

                        int strLength1 = firstPart + tagForImage.Length;

                        try
                        {
                            // SetTextLink asks for bottom alignment; ReplaceTagWithImageInText
                            // leaves the default baseline alignment.
                            if (isBottomAligned)
                            {
                                spannable.SetSpan(new ImageSpan(drawable, SpanAlign.Bottom), firstPart, strLength1,
                                    SpanTypes.ExclusiveExclusive);
                            }
                            else
                            {
                                spannable.SetSpan(new ImageSpan(drawable, SpanAlign.Baseline), firstPart, strLength1,
                                    SpanTypes.ExclusiveExclusive);
                            }
                            
                            if (imageAction != null)
                            {
                                // The click span sits on the same range as the image, so tapping
                                // the image runs imageAction when LinkMovementMethod is installed.
                                var clickSpan = new CallbackClickableSpan(imageAction);
                                spannable.SetSpan(clickSpan, firstPart, strLength1, SpanTypes.ExclusiveExclusive);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Span errors are reported, and the spannable is returned with
                            // whatever spans were set before the failure.
                            SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(GetSpannableStringWithImage));
                        }
                    }
                }
            }

            return spannable;
        }

        // Single url
        public void SetTextLink(string text, Color normal, Color pressed, string url, FontSizeType? size = null)
        {
            // Turns the url into an action so the action overload handles styling and clicks;
            // opening it needs the context to be an Activity.
            SetTextLink(text, normal, pressed, () =>
            {
                LinkHelper.OpenUrl((Android.App.Activity)context, url);
            }, size);
        }

        // Action
        public void SetTextLink(string text, Color normal, Color pressed, Action action, FontSizeType? size = null,
            bool isBoldFontFace = false, bool isUnderlined = true)
        {
            if (isBoldFontFace)
            {
                FontHelper.SetStyle(context, this, null,
                    size ?? FontSizeType.Size_Six, FontFaceType.SelveTorSans_Bold, normal
                );
            }
            else
            {
                SetDefaultFont(normal, size);
            }

            // The pressed colour comes from the state list, because this overload reacts to clicks
            // on the whole view rather than to spans.
            SetTextColor(CrerateTextSelector(normal, pressed));

            if (string.IsNullOrEmpty(text))
            {
                // Empty
                Text = string.Empty;
                return;
            }
            else
            {
                SetHighlightColor(Color.Transparent);

                text = Utilities.ReplaceUnicodeTrademarks(text);
                SpannableString spannable = new SpannableString(text);
                if (isUnderlined)
                {
                    spannable.SetSpan(new UnderlineSpan(), 0, spannable.Length(), 0);
                }

                TextFormatted = spannable;
                // Each call adds a further Click handler, and handlers from earlier calls stay
                // subscribed and run too.
                Click += ClickEvent(action);
            }
        }

        private EventHandler ClickEvent(Action action) => (c, e) => action?.Invoke();

        public void SetTextHyperlinks(string text, Color normal, Color link, FontFaceType typeface, FontSizeType size,
            Color? background = null, Context activity = null)
        {
            // Passing activity swaps the stored context, which the font helper uses and which
            // later link taps cast to Activity.
            if (activity != null)
            {
                context = activity;
            }

            FontHelper.SetStyle(context, this, null, size, typeface, normal, background);

            SetTextHyperlinks(text, link);
        }

        public void SetTextBracketsAction(string text, Color normal, Color link, FontFaceType typeface, FontSizeType size,
            Action linkAction)
        {
            FontHelper.SetStyle(context, this, null, size, typeface, normal
            );

            MovementMethod = LinkMovementMethod.Instance;
            SpannableString ss1 = new SpannableString(text);
            // The span runs from "(" up to but not including ")". For example, "See (terms) now"
            // has "(" at 4 and ")" at 10. Removing ")" first keeps index 4 valid, and removing "("
            // then gives "See terms now" with the span shrunk to "terms".
            ss1.SetSpan(new LinkAction(link, linkAction), text.IndexOf("(", StringComparison.Ordinal), text.IndexOf(")", StringComparison.Ordinal),
                SpanTypes.ExclusiveExclusive);

            SpannableStringBuilder modifiedString = new SpannableStringBuilder(ss1);
            modifiedString.Replace(text.IndexOf(')'), text.IndexOf(')') + 1, "");
            modifiedString.Replace(text.IndexOf('('), text.IndexOf('(') + 1, "");
            SetText(modifiedString, BufferType.Spannable);
        }

        public void SetTextHyperlinks(string text, Color normal, Color link)
        {
            SetDefaultFont(normal);

            SetTextHyperlinks(text, link);
        }

        private void SetTextHyperlinks(string text, Color link)
        {
            text = Utilities.ReplaceUnicodeTrademarks(text);
            MovementMethod = LinkMovementMethod.Instance;

            SetText(GetUrlLinksSpannable(text, link), BufferType.Spannable);
        }

        /// <summary>
        /// Parses [label](url) pairs from left to right, replacing each with its label until none
        /// is left. For example, "Read [docs](x) now" gives '[' at 5, ']' at 10, '(' at 11 and ')'
        /// at 13. The pair is valid because '(' follows ']' directly, and the text becomes "Read
        /// docs now".
        /// </summary>
        private SpannableString GetUrlLinksSpannable(string text, Color link)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new SpannableString(string.Empty);
            }

            bool isUrl = true;

            var listOfHyperLink = new List<HyperlinkHelper>();
            while (isUrl && (text.Contains("[") && text.Contains("]") && text.Contains("(") && text.Contains(")")))
            {
                var startIndex = text.IndexOf("[", StringComparison.Ordinal);
                var endIndex = text.IndexOf("]", StringComparison.Ordinal);
                // Parentheses are searched only from ']' onward, so an earlier '(' is ignored; a
                // missing '(' yields endIndex - 1 and fails the check below.
                var urlStartIndex = text.Substring(endIndex).IndexOf("(", StringComparison.Ordinal) + endIndex;
                var urlEndIndex = text.Substring(endIndex).IndexOf(")", StringComparison.Ordinal) + endIndex;

                //Check if substring is an URL
                if (startIndex < endIndex && endIndex < urlStartIndex && urlStartIndex < urlEndIndex && endIndex + 1 == urlStartIndex)
                {
                    var subText = text.Substring(startIndex + 1, endIndex - startIndex - 1);
                    var url = text.Substring(urlStartIndex + 1, urlEndIndex - urlStartIndex - 1);

                    // Subtext or just a url
                    if (string.IsNullOrEmpty(subText) && string.IsNullOrEmpty(url))
                    {
                        // A pair with both label and url empty ends parsing, as does any malformed
                        // pair, so later pairs in the text stay unparsed.
                        isUrl = false;
                    }
                    else
                    {
                        listOfHyperLink.Add(HyperlinkHelper.Create(text, subText, url));
                        // The helper was created from the text before this replacement, and
                        // string.Replace swaps every identical copy of the same pair at once.
                        text = text.Replace(text.Substring(startIndex, urlEndIndex - startIndex + 1), subText);
                    }
                }
                else
                {
                    isUrl = false;
                }
            }

            if (listOfHyperLink.Count > 0)
            {
                var spannable = new SpannableString(text);
                foreach (HyperlinkHelper item in listOfHyperLink)
                {
                    // Each link opens its own url through the context cast to Activity, over the
                    // helper's start and length each shifted down by one.
                    spannable.SetSpan(
                        new LinkAction(link, () =>
                        {
                            LinkHelper.OpenUrl((Android.App.Activity)context, item.url);
                        }), item.start - 1, item.length - 1,
                        SpanTypes.ExclusiveExclusive);
                }

                return spannable;
            }

            return new SpannableString(text);
        }

        /// <summary>
        /// Drops the stored context; after this, any method that styles text or opens a link has no
        /// context to use, so call it only once the view is done with.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            context = null;
            Click -= ClickEvent(null);
        }

        /// <summary>
        /// Replaces the first occurrence of tag with a baseline-aligned, non-clickable image,
        /// without changing the font or link behaviour.
        /// </summary>
        public void ReplaceTagWithImageInText(string text, string tag, int imageId)
        {
            SpannableString spannable = new SpannableString(text);
            spannable = GetSpannableStringWithImage(spannable, text, imageId, tag);
            TextFormatted = spannable;
        }
    }
}
