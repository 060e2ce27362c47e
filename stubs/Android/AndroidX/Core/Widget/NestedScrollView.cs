// Stand-in for AndroidX NestedScrollView: a FrameLayout that reports scroll changes (the device's scroll).
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        private IOnScrollChangeListener listener;

        public NestedScrollView(Context context) : base(context) { }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        protected NestedScrollView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetOnScrollChangeListener(IOnScrollChangeListener l) => listener = l;

        /// <summary>
        /// Does nothing here, while AndroidX stops the view from intercepting touches.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        /// <summary>
        /// Jumps to the position at once here, without the animation AndroidX runs.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollToNotifying(x, y);

        /// <summary>Scrolls and tells the scroll-change listener, as a user's scroll does.</summary>
        public void ScrollToNotifying(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollTo(x, y);
            listener?.OnScrollChange(this, x, y, oldX, oldY);
        }

        public interface IOnScrollChangeListener
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }
    }
}
