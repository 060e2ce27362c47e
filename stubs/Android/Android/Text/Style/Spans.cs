// Stand-in for the Android platform: android.text.style spans (kept on the text; nothing draws them).
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing for every span here, so no span changes the paint; Android's spans such as
        /// ForegroundColorSpan set its color.
        /// </summary>
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
    }

    /// <summary>A tap on its text (the device's tap on the text) calls OnClick.</summary>
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }

        public int ForegroundColor { get; }
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }

        public TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }

    public class SuperscriptSpan : MetricAffectingSpan
    {
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }

        public float SizeChange { get; }
    }

    public class AbsoluteSizeSpan : MetricAffectingSpan
    {
        public AbsoluteSizeSpan(int size) { Size = size; }

        public int Size { get; }
    }

    public class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(Typeface typeface) { Typeface = typeface; }

        public Typeface Typeface { get; }
    }

    public enum SpanAlign { Bottom = 0, Baseline = 1, Center = 2 }

    public class ImageSpan : Java.Lang.Object
    {
        /// <summary>
        /// verticalAlignment is dropped; Android keeps it for GetVerticalAlignment.
        /// </summary>
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) { Drawable = drawable; }

        public Drawable Drawable { get; }
    }

    public class AlignmentSpanStandard : Java.Lang.Object
    {
        public AlignmentSpanStandard(Layout.Alignment align) { Alignment = align; }

        public Layout.Alignment Alignment { get; }
    }
}
