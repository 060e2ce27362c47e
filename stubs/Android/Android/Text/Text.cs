// Stand-in for the Android platform: android.text's input types, filters, watchers, Html and TextPaint.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Text.Style;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagNoSuggestions = 524288,
        TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144, NumberVariationPassword = 16,
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }

        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
            {
                return new SpannableString(string.Empty);
            }
            // Cuts at keep characters even inside a surrogate pair, where Android's LengthFilter
            // steps back one so the pair isn't split.
            return keep >= end - start ? null : new SpannableString(source.ToString().Substring(start, keep));
        }
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string s = source.ToString().Substring(start, end - start);
            return s == s.ToUpperInvariant() ? null : new SpannableString(s.ToUpperInvariant());
        }
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(ICharSequence s, int start, int count, int after);

        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }

        public IEditable Editable { get; }
    }

    public class TextPaint : Android.Graphics.Paint
    {
    }

    public class Layout : Java.Lang.Object
    {
        public enum Alignment { AlignNormal = 0, AlignOpposite = 1, AlignCenter = 2 }
    }

    public static class Html
    {
        /// <summary>Tags are dropped; b/strong become bold spans, br and p line breaks, entities are decoded.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var result = new SpannableStringBuilder();
            int boldStart = -1;
            foreach (Match m in Regex.Matches(source ?? string.Empty, @"<(/?)([a-zA-Z0-9]+)[^>]*>|[^<]+|<"))
            {
                if (!m.Groups[2].Success)
                {
                    result.Append(WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " ")));
                    continue;
                }
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Value == "/";
                // In compact mode a closing p adds nothing here, though Android separates such
                // blocks with one line break.
                if (tag == "br" || (tag == "p" && close && flags == FromHtmlOptions.ModeLegacy))
                {
                    result.Append(tag == "br" ? "\n" : "\n\n");
                }
                else if ((tag == "b" || tag == "strong") && !close)
                {
                    boldStart = result.Length();
                }
                else if ((tag == "b" || tag == "strong") && boldStart >= 0)
                {
                    result.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), boldStart, result.Length(), SpanTypes.ExclusiveExclusive);
                    boldStart = -1;
                }
            }
            string text = result.ToString();
            // Trailing line breaks are cut here, while Android's result keeps them: in legacy mode
            // "<p>a</p>" gives "a" here but "a" and two newlines on Android.
            int trimmed = text.TrimEnd('\n').Length;
            if (trimmed < text.Length)
            {
                result.Replace(trimmed, text.Length, string.Empty);
            }
            return result;
        }
    }
}
