// Stand-in for the Android platform: android.text's spanned strings (text plus the spans set on ranges of it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        void Clear();
    }

    /// <summary>The shared body of the stand-in's spanned strings.</summary>
    public abstract class SpannableStringInternal : Java.Lang.Object, ISpannable, IEnumerable<char>
    {
        private protected string text;
        internal readonly List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> spans = new();

        private protected SpannableStringInternal(string text) { this.text = text ?? string.Empty; }

        private protected SpannableStringInternal(ICharSequence source) : this(source?.ToString())
        {
            if (source is SpannableStringInternal s)
            {
                spans.AddRange(s.spans);
            }
        }

        public int Length() => text.Length;

        public char CharAt(int index) => text[index];

        public override string ToString() => text;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end < start || end > text.Length)
            {
                // Throws .NET's IndexOutOfRangeException, where Android throws Java's
                // IndexOutOfBoundsException.
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            }
            RemoveSpan(what);
            spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => ReferenceEquals(s.Span, what));

        /// <summary>Every span of a .NET type, e.g. the ClickableSpans the device taps.</summary>
        public T[] GetSpans<T>() where T : class => spans.Select(s => s.Span).OfType<T>().ToArray();

        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(string source) : base(source) { }

        public SpannableString(ICharSequence source) : base(source) { }
    }

    public class SpannableStringBuilder : SpannableStringInternal, IEditable
    {
        public SpannableStringBuilder() : base(string.Empty) { }

        public SpannableStringBuilder(string text) : base(text) { }

        public SpannableStringBuilder(ICharSequence text) : base(text) { }

        public SpannableStringBuilder Append(string text) => Replace(this.text.Length, this.text.Length, text);

        public SpannableStringBuilder Append(ICharSequence text)
        {
            int at = this.text.Length;
            Append(text?.ToString());
            if (text is SpannableStringInternal s)
            {
                spans.AddRange(s.spans.Select(x => (x.Span, x.Start + at, x.End + at, x.Flags)));
            }
            return this;
        }

        /// <summary>Replaces [start, end) and moves the spans after it.</summary>
        public SpannableStringBuilder Replace(int start, int end, string tb)
        {
            tb ??= string.Empty;
            text = text.Substring(0, start) + tb + text.Substring(end);
            int delta = tb.Length - (end - start);
            for (int i = 0; i < spans.Count; i++)
            {
                var s = spans[i];
                // Flags are ignored here, unlike on Android: a span end at the edited point moves
                // with the new text, and a start there moves after it. For example, inserting 3
                // chars at 5 turns [2,5) into [2,8) and [5,7) into [8,10).
                int Move(int p) => p >= end ? p + delta : p > start ? Math.Min(p, start + tb.Length) : p;
                spans[i] = (s.Span, Move(s.Start), Move(s.End), s.Flags);
            }
            return this;
        }

        public SpannableStringBuilder Replace(int start, int end, ICharSequence tb) => Replace(start, end, tb?.ToString());

        public void Clear()
        {
            text = string.Empty;
            spans.Clear();
        }
    }
}
