// Stand-in for the Android platform: android.window back callbacks (Android 13+), which take the Back key first.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Window
{
    public interface IOnBackInvokedCallback : IJavaObject
    {
        void OnBackInvoked();
    }

    public sealed class OnBackInvokedDispatcher : Java.Lang.Object
    {
        private readonly List<(int Priority, IOnBackInvokedCallback Callback)> callbacks = new();

        internal OnBackInvokedDispatcher() { }

        public void RegisterOnBackInvokedCallback(int priority, IOnBackInvokedCallback callback)
        {
            UnregisterOnBackInvokedCallback(callback);
            callbacks.Add((priority, callback));
        }

        public void UnregisterOnBackInvokedCallback(IOnBackInvokedCallback callback) => callbacks.RemoveAll(c => c.Callback == callback);

        /// <summary>Calls the highest-priority, latest callback; false when there is none.</summary>
        internal bool Invoke()
        {
            if (callbacks.Count == 0)
            {
                return false;
            }
            int best = 0;
            for (int i = 1; i < callbacks.Count; i++)
            {
                if (callbacks[i].Priority >= callbacks[best].Priority)
                {
                    best = i;
                }
            }
            callbacks[best].Callback.OnBackInvoked();
            return true;
        }
    }
}
