// Stand-in for the Android platform: android.view.SurfaceView (added with the camera stand-ins): its surface is
// created once the main loop runs on after a callback is added.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public interface ISurfaceHolderCallback
    {
        void SurfaceCreated(ISurfaceHolder holder);

        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);

        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);

        void RemoveCallback(ISurfaceHolderCallback callback);
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
            Holder = new SurfaceHolder();
        }

        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Holder = new SurfaceHolder();
        }

        protected SurfaceView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Holder = new SurfaceHolder();
        }

        public ISurfaceHolder Holder { get; }

        private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            private readonly List<ISurfaceHolderCallback> callbacks = new();

            public void AddCallback(ISurfaceHolderCallback callback)
            {
                callbacks.Add(callback);
                // SurfaceCreated comes on the next main-loop pass after AddCallback, if the
                // callback is still registered; SurfaceChanged and SurfaceDestroyed are never
                // called, unlike Android, which ties all three to the window's surface.
                StandIn.MainLoop.Post(() =>
                {
                    if (callbacks.Contains(callback))
                    {
                        callback.SurfaceCreated(this);
                    }
                });
            }

            public void RemoveCallback(ISurfaceHolderCallback callback) => callbacks.Remove(callback);
        }
    }
}

namespace Android.Graphics
{
    public enum Format
    {
        Unknown = 0,
        Rgba8888 = 1,
        Rgbx8888 = 2,
        Rgb888 = 3,
        Rgb565 = 4,
        Opaque = -1,
        Transparent = -2,
        Translucent = -3,
    }
}
