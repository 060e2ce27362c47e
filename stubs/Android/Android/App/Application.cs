// Stand-in for the Android platform: android.app.Application. Application.Context is the running App.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public static Context Context { get; private set; }

        public Application() { Context = this; }

        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Context = this; }

        public virtual void OnCreate() { }
    }
}
