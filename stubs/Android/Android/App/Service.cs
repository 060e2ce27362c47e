// Stand-in for the Android platform: android.app.Service. Context.StartService creates one instance per class (on the
// main loop), runs OnCreate once and OnStartCommand for each start; StopSelf destroys it.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        private static readonly Dictionary<Type, Service> Running = new();
        private static int startId;

        protected Service() { }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }

        public abstract IBinder OnBind(Intent intent);

        public void StopSelf()
        {
            if (Running.TryGetValue(GetType(), out var s) && s == this)
            {
                Running.Remove(GetType());
                OnDestroy();
            }
        }

        internal static void Start(Intent intent)
        {
            var type = intent.ComponentType;
            StandIn.MainLoop.Post(() =>
            {
                if (!Running.TryGetValue(type, out var service))
                {
                    const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                    service = (Service)(type.GetConstructor(any, Type.EmptyTypes)?.Invoke(null)
                        ?? type.GetConstructor(any, new[] { typeof(IntPtr), typeof(JniHandleOwnership) })
                            .Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }));
                    Running[type] = service;
                    service.OnCreate();
                }
                // The StartCommandResult this returns is dropped in this stub, and the flags are
                // always 0; Android uses that result to decide whether to restart a killed
                // service.
                service.OnStartCommand(intent, 0, ++startId);
            });
        }

        internal static void Reset() => Running.Clear();
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }
}
