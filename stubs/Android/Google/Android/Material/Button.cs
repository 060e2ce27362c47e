// Stand-in for Google Material Components: MaterialButton, MaterialSwitch, MaterialTextView, FloatingActionButton,
// CircularProgressIndicator and the internal CheckableImageButton.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace Google.Android.Material.Button
{
    public class MaterialButton : global::Android.Widget.Button
    {
        public const int IconGravityStart = 1;
        public const int IconGravityTextStart = 2;
        public const int IconGravityEnd = 3;
        public const int IconGravityTextEnd = 4;

        public MaterialButton(Context context) : base(context) { }

        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The defStyleAttr argument is dropped here; the Material class applies it as the default
        /// style.
        /// </summary>
        public MaterialButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected MaterialButton(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The icon, sizes and colours are only stored here; nothing is drawn from them, unlike the
        /// Material button.
        /// </summary>
        public Drawable Icon { get; set; }

        public int IconGravity { get; set; } = IconGravityStart;

        public int IconSize { get; set; }

        public int StrokeWidth { get; set; }

        public int CornerRadius { get; set; }

        public ColorStateList IconTint { get; set; }

        public ColorStateList StrokeColor { get; set; }

        public ColorStateList RippleColor { get; set; }

        public void SetIconResource(int iconResourceId) => Icon = iconResourceId == 0 ? null : Resources.GetDrawable(iconResourceId, null);
    }
}

namespace Google.Android.Material.MaterialSwitch
{
    public class MaterialSwitch : global::Android.Widget.Switch
    {
        public MaterialSwitch(Context context) : base(context) { }

        public MaterialSwitch(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected MaterialSwitch(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.TextView
{
    public class MaterialTextView : global::Android.Widget.TextView
    {
        public MaterialTextView(Context context) : base(context) { }

        public MaterialTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected MaterialTextView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected FloatingActionButton(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.ProgressIndicator
{
    public class CircularProgressIndicator : ProgressBar
    {
        public CircularProgressIndicator(Context context) : base(context) { }

        public CircularProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected CircularProgressIndicator(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void Show() => Visibility = global::Android.Views.ViewStates.Visible;

        public void Hide() => Visibility = global::Android.Views.ViewStates.Invisible;
    }
}

namespace Google.Android.Material.Internal
{
    public class CheckableImageButton : ImageButton
    {
        public CheckableImageButton(Context context) : base(context) { }

        public CheckableImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked { get; set; }
    }

    public static class ViewUtils
    {
        public static float DpToPx(Context context, int dp) => dp * context.Resources.DisplayMetrics.Density;
    }
}
