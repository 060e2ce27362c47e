// Stand-in for AndroidX SwipeRefreshLayout: the device's pull-down (swipe down on it) raises Refresh.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected SwipeRefreshLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        /// <summary>
        /// The colours are ignored here. AndroidX tints its refresh spinner with them.
        /// </summary>
        public void SetColorSchemeColors(params int[] colors) { }

        /// <summary>The user's pull-to-refresh: the spinner shows and Refresh is raised, when enabled.</summary>
        public void PullToRefresh()
        {
            if (Enabled && !Refreshing)
            {
                Refreshing = true;
                Refresh?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class CircularProgressDrawable : Android.Graphics.Drawables.Drawable
    {
        public const int Default = 1;
        public const int Large = 0;

        public CircularProgressDrawable(Context context) { }

        public void SetStyle(int size) { }

        public void SetColorSchemeColors(params int[] colors) { }

        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;

        public bool IsRunning { get; private set; }
    }
}
