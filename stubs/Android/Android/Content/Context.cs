// Stand-in for the Android platform: android.content.Context and ContextWrapper. Every context answers from the
// running app (StandIn.Device's data folder, the activity stack, the system services).
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Runtime;

namespace Android.Content
{
    [Register("android/content/Context")]
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string ActivityService = "activity";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        protected Context() { }

        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext => Application.Context ?? this;

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;

        private static readonly Android.Content.Res.Resources.Theme AppTheme = new();

        public virtual Android.Content.Res.Resources.Theme Theme => AppTheme;

        public virtual Android.Content.Res.AssetManager Assets => Resources.Assets;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual string PackageName => StandIn.Device.PackageName;

        public virtual Java.IO.File FilesDir => StandIn.Device.Folder("files");

        public virtual Java.IO.File CacheDir => StandIn.Device.Folder("cache");

        /// <summary>The stand-in phone's external storage is always mounted.</summary>
        public virtual Java.IO.File ExternalCacheDir => StandIn.Device.Folder("external/cache");

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public string GetString(int resId) => Resources.GetString(resId);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) =>
            Android.Content.Res.TypedArray.Obtain(set, attrs);

        /// <summary>
        /// This stub ignores defStyleAttr and defStyleRes, unlike Android, which fills in values
        /// from that default style and theme.
        /// </summary>
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) =>
            Android.Content.Res.TypedArray.Obtain(set, attrs);

        public virtual Java.Lang.Object GetSystemService(string name) => StandIn.SystemServices.Get(this, name);

        public virtual void StartActivity(Intent intent) => StandIn.Activities.Start(this as Activity, intent, -1);

        public virtual ComponentName StartService(Intent service)
        {
            if (service?.ComponentType == null || !typeof(Service).IsAssignableFrom(service.ComponentType))
            {
                return null;
            }
            Service.Start(service);
            return new ComponentName(PackageName, service.ComponentType.FullName);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Broadcasts.Register(this, receiver, filter);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => StandIn.SharedPreferences.Open(name);

        public virtual Permission CheckSelfPermission(string permission) => StandIn.Device.PermissionFor(permission);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }

        public ContextWrapper(Context @base) { baseContext = @base; }

        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        private readonly Context baseContext;

        /// <summary>An activity's or the app's own base context is the app.</summary>
        public Context BaseContext => baseContext ?? Application.Context ?? this;
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The class name is dropped in this stub, unlike Android's ComponentName, which keeps it
        /// and returns it from its class name getter.
        /// </summary>
        public ComponentName(string pkg, string cls) { PackageName = pkg; }

        public string PackageName { get; }
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
    }
}
