using System;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// A tappable part of a text: its span (start and end index, the end kept in "length" as
    /// the widgets read it) and what a tap does (the action, else opening the url).
    /// </summary>
    public class HyperlinkHelper
    {
        public int start;
        public int length;
        public Action action;
        public string url;

        /// <summary>
        /// The first occurrence of linkText in text; an empty span when it is not there.
        /// </summary>
        public static HyperlinkHelper Create(string text, string linkText, Action action = null, string url = null)
        {
            int index = string.IsNullOrEmpty(text) || string.IsNullOrEmpty(linkText) ? -1 : text.IndexOf(linkText, StringComparison.Ordinal);
            return new HyperlinkHelper
            {
                start = Math.Max(index, 0),
                length = index < 0 ? 0 : index + linkText.Length,
                action = action,
                url = url
            };
        }

        public static HyperlinkHelper Create(string text, string linkText, string url) => Create(text, linkText, null, url);
    }
}
