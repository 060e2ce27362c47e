// Stand-in for the Android platform: android.widget's layouts (FrameLayout, RelativeLayout, ScrollView,
// HorizontalScrollView) with their LayoutParams. Nothing is measured.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The XML attributes are ignored here, so layout_gravity, the margins and RelativeLayout's
        /// rules are never read from a layout file, unlike Android.
        /// </summary>
        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams CreateLayoutParams(int width, int height, IAttributeSet attrs) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            /// <summary>Each rule's anchor (-1, true, for the parent rules; 0 clears the rule).</summary>
            internal System.Collections.Generic.Dictionary<LayoutRules, int> Rules { get; } = new();

            public void AddRule(LayoutRules verb) => AddRule(verb, -1);

            public void AddRule(LayoutRules verb, int subject) => Rules[verb] = subject;
        }
    }

    public enum LayoutRules
    {
        AlignParentTop = 10,
        AlignParentBottom = 12,
        AlignParentEnd = 21,
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected ScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Jumps at once here; Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }
}
