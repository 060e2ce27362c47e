// Stand-in for the Android platform: the activity back stack (one task) and the answers to implicit intents.
// Starting and finishing are posted to the main loop, as Android does them after the calling code returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace StandIn
{
    /// <summary>
    /// Only the intent's flags decide whether an activity is reused or cleared: a launch mode
    /// declared on the activity class, such as single-task or single-instance, is never applied,
    /// whereas Android honors it.
    /// </summary>
    public static class Activities
    {
        public static List<Activity> Stack { get; } = new();

        /// <summary>Permissions the app has asked the user for.</summary>
        internal static HashSet<string> Asked { get; } = new();

        /// <summary>The activity the user sees (the top of the stack), or null.</summary>
        public static Activity Top => Stack.Count > 0 ? Stack[^1] : null;

        /// <summary>True after MoveTaskToBack, until an activity is started again.</summary>
        public static bool InBackground { get; private set; }

        /// <summary>Raised when the process goes to the foreground (true) or background (false).</summary>
        internal static event Action<bool> ProcessVisible;

        public static void Reset()
        {
            Stack.Clear();
            InBackground = false;
            Asked.Clear();
            SetVisible(false);
            Screen.Reset();
        }

        public static void Start(Activity from, Intent intent, int requestCode)
        {
            if (intent?.ComponentType == null)
            {
                OpenElsewhere(intent);
                return;
            }
            // Any Activity subclass starts here, and Resolve answers for it too, whereas Android
            // throws ActivityNotFoundException for an activity that is not declared in the
            // manifest.
            if (!typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.ComponentType.FullName);
            }
            MainLoop.Post(() => Launch(from, intent, requestCode));
        }

        private static void Launch(Activity from, Intent intent, int requestCode)
        {
            var flags = intent.Flags;
            var type = intent.ComponentType;
            BringToFront();
            var doomed = new List<Activity>();
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                doomed.AddRange(Stack);
            }
            else if (flags.HasFlag(ActivityFlags.ClearTop) && existing != null)
            {
                doomed.AddRange(Stack.Skip(Stack.IndexOf(existing) + 1));
                if (!flags.HasFlag(ActivityFlags.SingleTop))
                {
                    doomed.Add(existing);
                    existing = null;
                }
            }
            else if (!flags.HasFlag(ActivityFlags.SingleTop) || existing != Top)
            {
                existing = null;
            }
            var below = Top;
            if (below?.State == Activity.Stage.Resumed)
            {
                below.PerformPause();
            }
            doomed.Reverse();
            foreach (var a in doomed)
            {
                a.IsFinishing = true;
                Detach(a);
            }
            if (existing != null)
            {
                Renew(existing, intent);
            }
            else
            {
                var activity = Create(type);
                activity.Intent = intent;
                if (requestCode >= 0)
                {
                    activity.ResultTo = from;
                    activity.RequestCode = requestCode;
                }
                Stack.Add(activity);
                activity.PerformCreate();
                if (activity.IsFinishing)
                {
                    Detach(activity);
                    activity.PerformDestroy();
                    ResumeTop();
                }
                else
                {
                    activity.PerformStart();
                    activity.PerformResume();
                }
            }
            if (below != null && below != Top && below.State == Activity.Stage.Paused)
            {
                below.PerformStop();
            }
            foreach (var a in doomed)
            {
                TearDown(a);
            }
        }

        /// <summary>ClearTop|SingleTop or SingleTop on the same class: the existing activity gets OnNewIntent and resumes.</summary>
        private static void Renew(Activity activity, Intent intent)
        {
            if (activity.State == Activity.Stage.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == Activity.Stage.Stopped)
            {
                activity.PerformStart();
            }
            activity.PerformNewIntent(intent);
            activity.PerformResume();
        }

        private static Activity Create(Type type)
        {
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var plain = type.GetConstructor(any, Type.EmptyTypes);
            if (plain != null)
            {
                return (Activity)plain.Invoke(null);
            }
            var peer = type.GetConstructor(any, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
            if (peer == null)
            {
                throw new ActivityNotFoundException(type.FullName + " has no constructor the platform can call");
            }
            return (Activity)peer.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }
            activity.IsFinishing = true;
            MainLoop.Post(() =>
            {
                bool wasTop = activity == Top;
                if (wasTop && activity.State == Activity.Stage.Resumed)
                {
                    activity.PerformPause();
                }
                if (Detach(activity) && wasTop)
                {
                    ResumeTop();
                }
                TearDown(activity);
            });
        }

        private static void ResumeTop()
        {
            if (!InBackground && Top is Activity top && top.State != Activity.Stage.Resumed)
            {
                if (top.State == Activity.Stage.Stopped)
                {
                    top.PerformStart();
                }
                top.PerformResume();
            }
        }

        /// <summary>Takes a finishing activity off the stack, with its layers, and queues its result for the caller.</summary>
        private static bool Detach(Activity activity)
        {
            if (!Stack.Remove(activity))
            {
                return false;
            }
            Screen.Layers.RemoveAll(l => l.Owner == activity);
            if (activity.ResultTo != null && activity.RequestCode >= 0)
            {
                var to = activity.ResultTo;
                int code = activity.RequestCode;
                var result = activity.ResultCode;
                var data = activity.ResultData;
                to.PendingResults.Add(() =>
                {
                    to.DeliverResult(code, result, data);
                });
            }
            return true;
        }

        private static void TearDown(Activity activity)
        {
            if (activity.State == Activity.Stage.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == Activity.Stage.Paused || activity.State == Activity.Stage.Started)
            {
                activity.PerformStop();
            }
            if (activity.State != Activity.Stage.Destroyed && activity.State != Activity.Stage.New)
            {
                activity.PerformDestroy();
            }
            if (Stack.Count == 0)
            {
                SetVisible(false);
            }
        }

        public static void MoveTaskToBack()
        {
            if (InBackground || Top == null)
            {
                return;
            }
            InBackground = true;
            var top = Top;
            if (top.State == Activity.Stage.Resumed)
            {
                top.PerformPause();
            }
            top.PerformStop();
            SetVisible(false);
        }

        /// <summary>The app comes back from the background (a start from outside, a tapped notification).</summary>
        public static void BringToFront()
        {
            if (!InBackground)
            {
                return;
            }
            InBackground = false;
            if (Top is Activity top)
            {
                top.PerformStart();
                top.PerformResume();
            }
        }

        /// <summary>The Back key: the top layer takes it, then the activity's back callbacks, then its key handling.</summary>
        public static void Back()
        {
            var top = Top;
            var layer = Screen.Layers.LastOrDefault(l => l.Owner == null || l.Owner == top);
            if (layer != null)
            {
                layer.Back?.Invoke();
            }
            else if (top != null && !InBackground && !top.OnBackInvokedDispatcher.Invoke())
            {
                top.DispatchBackKey();
            }
        }

        /// <summary>Answers a permission request: granted unless the device denies it.</summary>
        internal static void RequestPermissions(string[] permissions, Action<string[], Permission[]> answer)
        {
            Asked.UnionWith(permissions);
            var results = permissions.Select(Device.PermissionFor).ToArray();
            MainLoop.Post(() => answer(permissions, results));
        }

        /// <summary>Which app opens an intent: the app itself for its own activities; for an implicit intent, the browser
        /// for web pages and the phone's other apps for the rest. A store link or a pinned package the device lacks: none.</summary>
        internal static ComponentName Resolve(Intent intent)
        {
            if (intent?.ComponentType != null)
            {
                return typeof(Activity).IsAssignableFrom(intent.ComponentType) ? new ComponentName(Device.PackageName, intent.ComponentType.FullName) : null;
            }
            string scheme = intent?.Data?.Scheme;
            if (intent == null || (intent.Package != null && intent.Package != Device.PackageName) || scheme == "market")
            {
                return null;
            }
            // Every implicit intent that is neither a store link nor pinned to another package
            // resolves, to a component named after its action, while Android finds one only when
            // an installed app declares a matching filter.
            return new ComponentName(scheme == "http" || scheme == "https" ? "browser" : "android", intent.Action);
        }

        /// <summary>
        /// No lifecycle change follows. The top activity stays resumed, while on Android handing an
        /// intent to another app pauses and then stops it.
        /// </summary>
        private static void OpenElsewhere(Intent intent)
        {
            if (Resolve(intent) == null)
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent?.Action + " " + intent?.Data);
            }
            string data = intent.Data?.ToString();
            if (intent.Action == Intent.ActionView && Resolve(intent).PackageName == "browser")
            {
                Screen.AddLine("browser", data);
            }
            else
            {
                var target = intent.Extras?.Get<Intent>("android.intent.extra.INTENT", null);
                Screen.AddLine("intent", string.Join(" ", new[] { intent.Action, data, target?.Action, target?.Data?.ToString() }.Where(s => s != null)));
            }
        }

        private static bool visible;

        internal static void SetVisible(bool value)
        {
            if (visible != value)
            {
                visible = value;
                ProcessVisible?.Invoke(value);
            }
        }

        /// <summary>Opens an activity from outside the app (the launcher, a link, another app), with extras (true/false as booleans, like am start --ez); "data" is the link.</summary>
        public static void StartFromOutside(Type activityType, IDictionary<string, string> extras = null)
        {
            var intent = new Intent(Application.Context, activityType).AddFlags(ActivityFlags.NewTask);
            foreach (var kv in extras ?? new Dictionary<string, string>())
            {
                if (kv.Key == "data")
                {
                    intent.SetData(Android.Net.Uri.Parse(kv.Value));
                }
                else if (bool.TryParse(kv.Value, out bool flag))
                {
                    // bool.TryParse ignores case, so "True" or "FALSE" also becomes a boolean, and
                    // a string extra holding such a word cannot be passed, unlike am start with
                    // -e.
                    intent.PutExtra(kv.Key, flag);
                }
                else
                {
                    intent.PutExtra(kv.Key, kv.Value);
                }
            }
            BringToFront();
            Start(null, intent, -1);
        }
    }
}
