// Stand-in for the Android platform: android.app.Application. Application.Context is the running App.
using System;
using Android.Content;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }

        public Application() { }

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual void OnCreate() { }
    }
}
