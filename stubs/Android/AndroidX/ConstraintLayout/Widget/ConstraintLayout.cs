// Stand-in for AndroidX ConstraintLayout: a ViewGroup; constraints are not solved (nothing is laid out).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected ConstraintLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The attributes are ignored, so constraint and margin settings from layouts are lost,
        /// unlike ConstraintLayout, which reads them.
        /// </summary>
        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
