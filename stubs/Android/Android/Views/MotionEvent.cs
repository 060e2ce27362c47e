// Stand-in for the Android platform: android.view.MotionEvent and KeyEvent (made by the device's taps, swipes and keys).
using System;

namespace Android.Views
{
    public class InputEvent : Java.Lang.Object
    {
    }

    public sealed class MotionEvent : InputEvent
    {
        private float x;
        private float y;

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked => Action;

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        /// <summary>
        /// RawX and RawY equal GetX and GetY here; in Android the raw values are screen coordinates
        /// and the others are view-relative.
        /// </summary>
        public float RawX => x;

        public float RawY => y;

        public float GetX() => x;

        public float GetY() => y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };

        public void Recycle() { }
    }

    public sealed class KeyEvent : InputEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }
}
