// Stand-in for the Android platform: android.graphics drawing types. Nothing is drawn on the stand-in device;
// these keep the values the app sets.
using System;

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, UnderlineText = 8 }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new();

        public string Source { get; private set; }

        /// <summary>Fonts are placeholders: the typeface only remembers its asset path.</summary>
        public TypefaceStyle Style { get; private set; }

        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path) => new() { Source = path };

        public static Typeface Create(Typeface family, TypefaceStyle style) => new() { Source = family?.Source, Style = style };
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }

        /// <summary>
        /// The flags are stored apart from AntiAlias and UnderlineText here, so Paint(AntiAlias)
        /// leaves AntiAlias false, while on Android those properties read and write the same flags.
        /// </summary>
        public Paint(PaintFlags flags) { Flags = flags; }

        public PaintFlags Flags { get; set; }

        public bool AntiAlias { get; set; }

        public bool UnderlineText { get; set; }

        /// <summary>
        /// A new paint starts transparent here, while a new Android Paint is opaque black.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// This is kept apart from Color here, while on Android the alpha is the color's alpha
        /// byte, so setting one changes the other.
        /// </summary>
        public int Alpha { get; set; } = 255;

        public float StrokeWidth { get; set; }

        public Shader Shader { get; private set; }

        public Shader SetShader(Shader shader) => Shader = shader;

        /// <summary>
        /// This is ignored in this stub.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, int shadowColor) { }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp = 0, Repeat = 1, Mirror = 2 }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile) { }
    }

    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear = 0, SrcAtop = 9, SrcIn = 5, Multiply = 13 }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(int color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public int Color { get; }

        public PorterDuff.Mode Mode { get; }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }

        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// This always returns true here, while Android returns whether the resulting clip is
        /// non-empty.
        /// </summary>
        public bool ClipPath(Path path) => true;

        public void DrawPath(Path path, Paint paint) { }

        public void DrawPaint(Paint paint) { }

        public void DrawColor(int color) { }

        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Cw = 0, Ccw = 1 }

        public enum FillType { Winding = 0, EvenOdd = 1, InverseWinding = 2, InverseEvenOdd = 3 }

        private FillType fill;

        public bool IsInverseFillType => fill >= FillType.InverseWinding;

        public void ToggleInverseFillType() => fill ^= FillType.InverseWinding;

        public void SetFillType(FillType ft) => fill = ft;

        public void Reset() => fill = FillType.Winding;

        public void Close() { }

        public void AddRoundRect(RectF rect, float[] radii, Direction dir) { }

        public void AddCircle(float x, float y, float radius, Direction dir) { }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }

    /// <summary>A 3x3 affine matrix in Android's value order (scaleX, skewX, transX, skewY, scaleY, transY, 0, 0, 1).</summary>
    public class Matrix : Java.Lang.Object
    {
        public const int MscaleX = 0;
        public const int MskewX = 1;
        public const int MtransX = 2;
        public const int MskewY = 3;
        public const int MscaleY = 4;
        public const int MtransY = 5;

        private float[] v = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public void GetValues(float[] values) => Array.Copy(v, values, 9);

        public void Reset() => v = new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public void SetScale(float sx, float sy) => v = new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 };

        public bool PostTranslate(float dx, float dy) => Post(new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 });

        public bool PostScale(float sx, float sy) => Post(new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 });

        public bool PostScale(float sx, float sy, float px, float py) => Post(new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 });

        public bool PreRotate(float degrees)
        {
            double r = degrees * Math.PI / 180;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            v = Multiply(v, new float[] { c, -s, 0, s, c, 0, 0, 0, 1 });
            return true;
        }

        private bool Post(float[] m)
        {
            v = Multiply(m, v);
            return true;
        }

        private static float[] Multiply(float[] a, float[] b)
        {
            var r = new float[9];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
                }
            }
            return r;
        }
    }
}
