// Stand-in for the Android platform: android.content.Context and ContextWrapper.
using System;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        protected Context() { }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
