// Stand-in for the Android platform: android.widget ImageView, ImageButton and ProgressBar.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string src = attrs?.GetAttributeValue("http://schemas.android.com/apk/res/android", "src") ?? attrs?.GetAttributeValue(null, "srcCompat");
            if (StandIn.Values.RefId(src) is var id and not 0)
            {
                SetImageResource(id);
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }

        public Matrix ImageMatrix { get; set; } = new();

        public ColorFilter ColorFilter { get; private set; }

        private ScaleType scaleType = ScaleType.FitCenter;

        public void SetScaleType(ScaleType type) => scaleType = type;

        public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : Resources.GetDrawable(resId, null);

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);

        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);

        /// <summary>
        /// Does nothing here; on Android it lets the view resize to keep the drawable's aspect
        /// ratio.
        /// </summary>
        public void SetAdjustViewBounds(bool adjustViewBounds) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string name;

            private ScaleType(string name) { this.name = name; }

            /// <summary>
            /// Only five of Android's eight scale types exist here; Center, CenterInside and
            /// FitStart are absent.
            /// </summary>
            public static ScaleType Matrix { get; } = new("MATRIX");

            public static ScaleType FitXy { get; } = new("FIT_XY");

            public static ScaleType FitCenter { get; } = new("FIT_CENTER");

            public static ScaleType FitEnd { get; } = new("FIT_END");

            public static ScaleType CenterCrop { get; } = new("CENTER_CROP");

            public override string ToString() => name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Stored as given here; Android clamps progress to the bar's range, up to Max.
        /// </summary>
        public int Progress { get; set; }

        public int Max { get; set; } = 100;

    }
}
