/*
 * Draws a rounded rectangle behind the container's children and, while the view is pressed, an
 * inner shadow along its edge. XML attributes supply the corner radius, elevation and both
 * colours. OnSizeChanged and each public setter rebuild the paints and paths, and OnDraw clips to
 * the base path before painting. SetPaints must run before ResetPath, because SetPaints replaces
 * both paths with empty ones that ResetPath then fills.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using Path = Android.Graphics.Path;
using RectF = Android.Graphics.RectF;

namespace SelveTor.Droid.CustomWidgets
{
    public class FrameLayoutInnerShadow : FrameLayout
    {
        private Paint basePaint;
        private Paint paintShadow;
        private Path basePath;
        private Path pathShadow;
        private RectF rectangle;

        private int cornerRadius;
        private int elevation;
        private Color shadowColor;
        private Color backgroundColor;

        /// <summary>
        /// Decides both whether SetPaints attaches the shadow layer and which alpha OnDraw gives
        /// the shadow paint.
        /// </summary>
        private bool isShadowVisible;

        /// <summary>
        /// When set, this view gets a copy of every touch event, and shadow changes wait 100
        /// instead of 0.
        /// </summary>
        public View viewBelow;

        private InnerShadowRoundedCornersType _roundedCornersType;

        protected FrameLayoutInnerShadow(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FrameLayoutInnerShadow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs, 0);
        }

        public FrameLayoutInnerShadow(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs, defStyleAttr);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            rectangle = new RectF(0, 0, Width, Height);
            ResetPath(w, h);
        }

        /// <summary>
        /// The clip keeps everything inside the rounded corners. The shadow path is inverse-filled,
        /// so it paints only outside the rectangle. Only its shadow layer, shifted down by
        /// elevation, reaches back inside the clip as the inner shadow.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.ClipPath(basePath);
            paintShadow.Alpha = isShadowVisible ? 255 : 0;
            canvas.DrawPath(basePath, basePaint);
            canvas.DrawPath(pathShadow, paintShadow);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e == null) return false;

            viewBelow?.DispatchTouchEvent(e);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    DelayHelper.Delay(viewBelow == null ? 0 : 100, SetInnerShadow);
                    break;
                case MotionEventActions.Cancel:
                case MotionEventActions.Up:
                    RemoveInnerShadow();
                    // The immediate removal handles a normal release. The delayed removal undoes a
                    // SetInnerShadow still pending from a Down that came less than the delay
                    // before this Up, which would otherwise leave the shadow on.
                    DelayHelper.Delay(viewBelow == null ? 0 : 100, RemoveInnerShadow);
                    break;
            }

            // Returning true for every non-null event keeps the whole gesture, including its Up or
            // Cancel, delivered to this view.
            return true;
        }

        private void Init(Context context, IAttributeSet attrs, int defStyleAttr)
        {
            GetAttrs(context, attrs);
            SetPaints();
            // Width and Height are normally still 0 at construction, so the usable rectangle comes
            // from OnSizeChanged.
            rectangle = new RectF(0, 0, Width, Height);
        }

        public void GetAttrs(Context context, IAttributeSet attrs)
        {
            if (attrs != null)
            {
                TypedArray typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.FrameLayoutInnerShadow);
                // Dimensions are read in pixels and default to 0, which means no blur, no offset
                // and square corners unless set.
                elevation = typedArray.GetDimensionPixelSize(Resource.Styleable.FrameLayoutInnerShadow_shadowElevation, 0);
                cornerRadius = typedArray.GetDimensionPixelSize(Resource.Styleable.FrameLayoutInnerShadow_shadowRadius, 0);
                backgroundColor = new Color(typedArray.GetColor(Resource.Styleable.FrameLayoutInnerShadow_backColor, ContextCompat.GetColor(context, Resource.Color.white)));
                shadowColor = new Color(typedArray.GetColor(Resource.Styleable.FrameLayoutInnerShadow_shadowColor, ContextCompat.GetColor(context, Resource.Color.shadow_color)));
                typedArray.Recycle();
            }
            else
            {
                elevation = 0;
                cornerRadius = 0;
                backgroundColor = ResourcesHelper.GetColor(context, Resource.Color.white);
                shadowColor = ResourcesHelper.GetColor(context, Resource.Color.shadow_color);
            }

            // A positive radius with NoRounded selected is upgraded to All. SetRoundedCornersType
            // can still pick other corners later, because it does not rerun this check.
            if (_roundedCornersType == InnerShadowRoundedCornersType.NoRounded && cornerRadius > 0)
                _roundedCornersType = InnerShadowRoundedCornersType.All;
        }

        private void SetPaints()
        {
            basePaint = new Paint(PaintFlags.AntiAlias);
            paintShadow = new Paint(PaintFlags.AntiAlias);
            basePaint.Color = backgroundColor;
            paintShadow.Color = shadowColor;

            // The blur radius and the downward offset both equal elevation.
            if (isShadowVisible)
                paintShadow.SetShadowLayer(elevation, 0, elevation, shadowColor);

            basePath = new Path();
            pathShadow = new Path();
            // A ViewGroup skips OnDraw unless this is cleared.
            SetWillNotDraw(false);
            // Software layer keeps ClipPath and the shadow layer drawn into one offscreen buffer.
            SetLayerType(LayerType.Software, null);
        }

        private void ResetPath(int w, int h)
        {
            basePath.Reset();
            pathShadow.Reset();
            basePath.AddRoundRect(rectangle, GetRoundedCorners(), Path.Direction.Ccw);
            pathShadow.AddRoundRect(rectangle, GetRoundedCorners(), Path.Direction.Ccw);

            // Path.Reset keeps the fill type, so this check stops a second size change from
            // toggling the shadow path back to a normal fill.
            if (!pathShadow.IsInverseFillType) pathShadow.ToggleInverseFillType();

            basePath.Close();
            pathShadow.Close();
        }

        /// <summary>
        /// Returns the eight x/y radius values that AddRoundRect takes, in the order top-left,
        /// top-right, bottom-right, bottom-left. Top fills indexes 0 to 3, Bottom fills 4 to 7, and
        /// All fills both. For Top with radius 16 the result is [16,16,16,16,0,0,0,0]. Any other
        /// type leaves all zeros.
        /// </summary>
        private float[] GetRoundedCorners()
        {
            float[] arrayRoundedCorners = new float[8];

            if (_roundedCornersType is InnerShadowRoundedCornersType.Top or InnerShadowRoundedCornersType.All)
            {
                arrayRoundedCorners[0] = cornerRadius;
                arrayRoundedCorners[1] = cornerRadius;
                arrayRoundedCorners[2] = cornerRadius;
                arrayRoundedCorners[3] = cornerRadius;
            }

            if (_roundedCornersType is InnerShadowRoundedCornersType.Bottom or InnerShadowRoundedCornersType.All)
            {
                arrayRoundedCorners[4] = cornerRadius;
                arrayRoundedCorners[5] = cornerRadius;
                arrayRoundedCorners[6] = cornerRadius;
                arrayRoundedCorners[7] = cornerRadius;
            }

            return arrayRoundedCorners;
        }

        /// <summary>
        /// Each setter runs the same rebuild: fresh paints and empty paths, then paths filled from
        /// the current rectangle, then a redraw.
        /// </summary>
        public void SetRoundedCornersType(InnerShadowRoundedCornersType roundedCornersType)
        {
            _roundedCornersType = roundedCornersType;
            SetPaints();
            ResetPath(Width, Height);
            Invalidate();
        }

        public void SetInnerShadow()
        {
            isShadowVisible = true;
            SetPaints();
            ResetPath(Width, Height);
            Invalidate();
        }

        public void RemoveInnerShadow()
        {
            isShadowVisible = false;
            SetPaints();
            ResetPath(Width, Height);
            Invalidate();
        }
    }
}
