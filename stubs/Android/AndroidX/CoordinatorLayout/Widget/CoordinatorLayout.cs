// Stand-in for AndroidX CoordinatorLayout: a ViewGroup whose children may carry behaviours.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// defStyleAttr is ignored here, unlike AndroidX, which passes it on to apply the default
        /// style.
        /// </summary>
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected CoordinatorLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public Behavior Behavior { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object
        {
        }
    }
}
