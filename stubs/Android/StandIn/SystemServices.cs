// Stand-in for the Android platform: Context.GetSystemService. One instance per service name, taken by
// reflection from the stand-in class that serves it (its static Instance, a (Context) ctor, a static From(Context),
// or a parameterless ctor).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;

namespace StandIn
{
    public static class SystemServices
    {
        private static readonly Dictionary<string, string> TypeNames = new()
        {
            [Context.AccessibilityService] = "Android.Views.Accessibility.AccessibilityManager",
            [Context.ActivityService] = "Android.App.ActivityManager",
            [Context.ClipboardService] = "Android.Content.ClipboardManager",
            [Context.ConnectivityService] = "Android.Net.ConnectivityManager",
            [Context.InputMethodService] = "Android.Views.InputMethods.InputMethodManager",
            [Context.LayoutInflaterService] = "Android.Views.LayoutInflater",
            [Context.NotificationService] = "Android.App.NotificationManager",
            [Context.LocationService] = "Android.Locations.LocationManager",
        };

        private static readonly Dictionary<string, Java.Lang.Object> Instances = new();

        public static Java.Lang.Object Get(Context context, string name)
        {
            // Only the eight names in the table give a service here, and any other name, such as
            // Context.WindowService or Context.VibratorService, gives null, where Android returns
            // that system service.
            if (name == null || !TypeNames.TryGetValue(name, out var typeName))
            {
                return null;
            }
            if (name == Context.LayoutInflaterService)
            {
                return Create(typeof(SystemServices).Assembly.GetType(typeName), context);
            }
            lock (Instances)
            {
                if (!Instances.TryGetValue(name, out var service))
                {
                    service = Create(typeof(SystemServices).Assembly.GetType(typeName), context.ApplicationContext ?? context);
                    if (service != null)
                    {
                        Instances[name] = service;
                    }
                }
                return service;
            }
        }

        public static void Reset()
        {
            lock (Instances)
            {
                Instances.Clear();
            }
        }

        private static Java.Lang.Object Create(Type type, Context context)
        {
            if (type == null)
            {
                return null;
            }
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            if (type.GetProperty("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) is Java.Lang.Object shared)
            {
                return shared;
            }
            var withContext = type.GetConstructor(any, new[] { typeof(Context) });
            if (withContext != null)
            {
                return withContext.Invoke(new object[] { context }) as Java.Lang.Object;
            }
            var from = type.GetMethod("From", BindingFlags.Public | BindingFlags.Static, new[] { typeof(Context) });
            if (from != null)
            {
                return from.Invoke(null, new object[] { context }) as Java.Lang.Object;
            }
            return type.GetConstructor(any, Type.EmptyTypes)?.Invoke(null) as Java.Lang.Object;
        }
    }
}
