// Stand-in for the Android platform: android.graphics.drawable. Drawables keep their settings; nothing draws.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>The resource it was loaded from, 0 when made in code.</summary>
        public int ResourceId { get; internal set; }

        public Rect Bounds { get; private set; } = new();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public int MinimumWidth => System.Math.Max(0, IntrinsicWidth);

        public int MinimumHeight => System.Math.Max(0, IntrinsicHeight);

        public ColorFilter ColorFilter { get; private set; }

        public int Alpha { get; set; } = 255;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        /// <summary>
        /// Here the tint replaces the color filter, while Android keeps tint and color filter
        /// apart, so the filter stays as it was set.
        /// </summary>
        public void SetTint(int tintColor) => ColorFilter = new PorterDuffColorFilter(tintColor, PorterDuff.Mode.SrcIn);

        public virtual Drawable Mutate() => this;

        public virtual void Draw(Canvas canvas) { }

        public virtual ConstantState GetConstantState() => null;

        public abstract class ConstantState : Java.Lang.Object
        {
            public abstract Drawable NewDrawable();
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }

        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }

        public float CornerRadius { get; private set; }

        public int Color { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetColor(int argb) => Color = argb;

        /// <summary>
        /// The width and color are dropped in this stub, while Android draws the stroke.
        /// </summary>
        public void SetStroke(int width, Color color) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    public class InsetDrawable : Drawable
    {
        /// <summary>
        /// The insets are dropped here, while on Android they add to the wrapped drawable's
        /// intrinsic size.
        /// </summary>
        public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom) { Drawable = drawable; }

        public Drawable Drawable { get; }
    }

    public class DrawableContainer : Drawable
    {
        public class DrawableContainerState : ConstantState
        {
            public Drawable[] GetChildren() => new Drawable[0];

            public override Drawable NewDrawable() => new StateListDrawable();
        }
    }

    public class StateListDrawable : DrawableContainer
    {
    }
}
