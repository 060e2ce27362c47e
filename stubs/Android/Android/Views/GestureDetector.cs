// Stand-in for the Android platform: android.view.GestureDetector and ScaleGestureDetector, fed the device's
// touch events (a down/up pair is a tap, a down/up pair far apart is a fling).
using System;
using Android.Content;

namespace Android.Views
{
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener listener;
        private MotionEvent down;
        private long lastTapTime = long.MinValue;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// OnLongPress and OnShowPress are never called here, unlike Android, which times a held
        /// press.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = e;
                    return listener.OnDown(e);
                case MotionEventActions.Up when down != null:
                    var start = down;
                    down = null;
                    float dx = e.GetX() - start.GetX(), dy = e.GetY() - start.GetY();
                    // Any move past 50 px on either axis counts as a fling, however slowly it was
                    // made; Android also needs a minimum fling velocity. For example, 200 px in
                    // 100 ms gives 2000 px/s.
                    if (Math.Abs(dx) > 50 || Math.Abs(dy) > 50)
                    {
                        float ms = Math.Max(1, e.EventTime - start.EventTime);
                        return listener.OnFling(start, e, dx * 1000 / ms, dy * 1000 / ms);
                    }
                    bool handled = listener.OnSingleTapUp(e);
                    if (listener is IOnDoubleTapListener d)
                    {
                        // The choice is made at once on the up, unlike Android, which calls
                        // OnDoubleTap on the second down and holds OnSingleTapConfirmed until the
                        // double-tap timeout passes.
                        handled |= e.EventTime - lastTapTime <= 300 ? d.OnDoubleTap(e) : d.OnSingleTapConfirmed(e);
                        lastTapTime = e.EventTime;
                    }
                    return handled;
                case MotionEventActions.Move when down != null:
                    // Distances run from the first down to this event, not from the previous
                    // scroll event as in Android.
                    return listener.OnScroll(down, e, down.GetX() - e.GetX(), down.GetY() - e.GetY());
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener
        {
            bool OnDoubleTap(MotionEvent e);

            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual void OnLongPress(MotionEvent e) { }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual void OnShowPress(MotionEvent e) { }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;

            public virtual bool OnDoubleTap(MotionEvent e) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    /// <summary>One finger only on the stand-in device, so no scale gesture ever starts.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { }

        public float ScaleFactor => 1f;

        public float FocusX { get; private set; }

        public float FocusY { get; private set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            FocusX = e.GetX();
            FocusY = e.GetY();
            return true;
        }

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);

            bool OnScaleBegin(ScaleGestureDetector detector);

            void OnScaleEnd(ScaleGestureDetector detector);
        }
    }
}
