// Stand-in for the Android platform: android.os Handler, Looper and CountDownTimer, all on StandIn.MainLoop
// (the device's one main thread, in virtual time).
using System;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new();

        private Looper() { }

        public static Looper MainLooper => Main;

        public Java.Lang.Thread Thread => Java.Lang.Thread.Of(StandIn.MainLoop.Thread);
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// The looper is ignored; every handler posts to the one main loop.
        /// </summary>
        public Handler(Looper looper) { }

        public bool PostDelayed(Action action, long delayMillis)
        {
            StandIn.MainLoop.Post(action, delayMillis, this);
            return true;
        }

        public void RemoveCallbacks(Action action) => StandIn.MainLoop.RemoveWhere((token, a) => token == this && Equals(a, action));
    }

    /// <summary>Ticks every interval on the main loop until the time is up, then finishes.</summary>
    public abstract class CountDownTimer : Java.Lang.Object
    {
        private readonly long millisInFuture;
        private readonly long countDownInterval;
        private readonly object token = new();
        private long stopAt;

        protected CountDownTimer(long millisInFuture, long countDownInterval)
        {
            this.millisInFuture = millisInFuture;
            this.countDownInterval = countDownInterval;
        }

        protected CountDownTimer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnTick(long millisUntilFinished);

        public abstract void OnFinish();

        public CountDownTimer Start()
        {
            Cancel();
            stopAt = StandIn.MainLoop.Now + millisInFuture;
            if (millisInFuture <= 0)
            {
                // Finishes on a later turn of the loop, where Android calls OnFinish within Start
                // itself.
                StandIn.MainLoop.Post(OnFinish, 0, token);
            }
            else
            {
                StandIn.MainLoop.Post(Tick, 0, token);
            }
            return this;
        }

        public void Cancel() => StandIn.MainLoop.Remove(token);

        private void Tick()
        {
            long left = stopAt - StandIn.MainLoop.Now;
            if (left <= 0)
            {
                OnFinish();
                return;
            }
            OnTick(left);
            StandIn.MainLoop.Post(Tick, Math.Min(left, countDownInterval), token);
        }
    }

    public interface IBinder : IJavaObject
    {
    }
}
