/*
 * A RelativeLayout that records in hasMoved whether a down, move or scroll touch event has reached
 * it, while always returning false so it never consumes touches.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace SelveTor.Droid.CustomWidgets
{
    public class TouchableRelativeLayout : RelativeLayout
    {
        /// <summary>
        /// Set to true by OnTouchEvent and never reset in this class.
        /// </summary>
        public bool hasMoved;
        public TouchableRelativeLayout(global::System.IntPtr javaReference,
            JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TouchableRelativeLayout(Context context) : base(context)
        {
        }

        public TouchableRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TouchableRelativeLayout(Context context, IAttributeSet attrs,
            int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public TouchableRelativeLayout(Context context, IAttributeSet attrs,
            int defStyleAttr,
            int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.Move:
                case MotionEventActions.Scroll:
                    if (!hasMoved)
                    {
                        hasMoved = true;
                    }

                    break;
            }

            // Returning false on down means Android delivers no further events of that gesture to
            // this view, so in practice the flag is set by the down event.
            return false;
        }
    }
}
