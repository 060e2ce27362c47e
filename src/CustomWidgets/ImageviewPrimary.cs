/*
 * Shows an image and, once SetBackgroundHoleColor has been called, covers it with a tinted overlay
 * that leaves a circular hole in the middle. The hole radius is the canvas width divided by
 * canvasWidthToHoleRadiusRatio, which XML can set. OnDraw rebuilds the hole path and both
 * gradients on every frame.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Path = Android.Graphics.Path;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets
{
    public class ImageviewPrimary : ImageView
    {
        private Color _color;

        private Paint backgroundHole;
        private Paint hole;

        private Paint topDown;
        private Paint bottomUp;

        private Path holePath;

        /// <summary>
        /// For example, a canvas 500 pixels wide with the default 2.5 gives a hole radius of 200.
        /// </summary>
        private float canvasWidthToHoleRadiusRatio = 2.5f;

        /// <summary>
        /// Stays false until SetBackgroundHoleColor creates the paints and the path, so OnDraw
        /// never uses them before that call.
        /// </summary>
        private bool drawBackground;

        protected ImageviewPrimary(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ImageviewPrimary(Context context) : base(context)
        {
            InitConfig(context);
        }

        public ImageviewPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitConfig(context, attrs);
        }

        public ImageviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitConfig(context, attrs, defStyleAttr);
        }

        public ImageviewPrimary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitConfig(context, attrs, defStyleAttr, defStyleRes);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (drawBackground)
            {
                holePath.Reset();

                int x = canvas.Width / 2;
                int y = canvas.Height / 2;
                int r = (int)(canvas.Width / canvasWidthToHoleRadiusRatio);

                holePath.AddCircle(x, y, r, Path.Direction.Cw);
                // The inverse even-odd fill covers everything outside the circle, so the path
                // paint and the clip below both apply only around the hole.
                holePath.SetFillType(Path.FillType.InverseEvenOdd);

                canvas.DrawCircle(x,y,r, hole); // Hole borde
                canvas.DrawPath(holePath, backgroundHole); // Espacio hueco
                canvas.ClipPath(holePath);
                canvas.DrawColor(_color);
                Color c = _color;
                // Color is a value type, so only this local copy becomes opaque for the gradients,
                // and _color keeps alpha 90.
                c.A = Byte.MaxValue;

                // The top gradient fades from opaque at the top edge to ClearHex00FFFFFF at
                // mid-height. Because of Clamp, the lower half gets that end colour. The bottom
                // gradient mirrors this from mid-height down.
                topDown.SetShader(new LinearGradient(0f, 0f, 0f, canvas.Height / 2f, c, ColorHelper.ClearHex00FFFFFF, Shader.TileMode.Clamp));
                canvas.DrawPaint(topDown);

                bottomUp.SetShader(new LinearGradient(0f, canvas.Height / 2f, 0f, canvas.Height, ColorHelper.ClearHex00FFFFFF, c, Shader.TileMode.Clamp));
                canvas.DrawPaint(bottomUp);
            }
        }

        private void InitConfig(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0)
        {
            SetLayerType(LayerType.Software, null);

            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ImageviewPrimary, defStyleAttr, defStyleRes);
            try
            {
                // The ratio stays at 2.5 unless the attribute has a value, which includes the case
                // where attrs is null.
                if (a.HasValue(Resource.Styleable.ImageviewPrimary_canvasWidthToHoleRadiusRatio))
                    canvasWidthToHoleRadiusRatio = a.GetFloat(Resource.Styleable.ImageviewPrimary_canvasWidthToHoleRadiusRatio, canvasWidthToHoleRadiusRatio);
            }
            finally
            {
                a.Recycle();
            }
        }

        public void SetBackgroundHoleColor(Color color)
        {
            // Whatever alpha is passed in is replaced by 90. Each call also replaces the paints
            // and the path.
            color.A = 90;
            _color = color;
            drawBackground = true;

            holePath = new Path();
            hole = new Paint{Color = ColorHelper.ClearHex00FFFFFF, StrokeWidth = 10};
            backgroundHole = new Paint{Color = color, StrokeWidth = 10};

            topDown = new Paint();
            bottomUp = new Paint();

            // PostInvalidate only schedules the redraw, and it can be called off the UI thread.
            PostInvalidate();
        }
    }
}
