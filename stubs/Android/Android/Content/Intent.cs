// Stand-in for the Android platform: android.content.Intent. An explicit intent names an activity class; an implicit
// one (an action and data) is answered by the stand-in device (see StandIn.Activities).
using System;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraStream = "android.intent.extra.STREAM";

        public Intent() { }

        /// <summary>
        /// The context argument is ignored here and only the class is kept; on Android it supplies
        /// the package of the component the intent names.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        /// <summary>The activity class an explicit intent starts.</summary>
        public Type ComponentType { get; set; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; private set; }

        /// <summary>
        /// The getter hands out the intent's own bundle, so changes to it reach the intent;
        /// Android's getExtras returns a copy.
        /// </summary>
        public Bundle Extras { get; internal set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent("android.intent.action.CHOOSER");
            chooser.PutExtra("android.intent.extra.INTENT", target);
            chooser.PutExtra("android.intent.extra.TITLE", title);
            return chooser;
        }

        /// <summary>The app's own activity, or, for an implicit intent, what the device would open it with (null if nothing).</summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => StandIn.Activities.Resolve(this);

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        private Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public bool HasExtra(string name) => Extras?.ContainsKey(name) == true;

        public void RemoveExtra(string name) => Extras?.Remove(name);

        public string GetStringExtra(string name) => Extras?.Get<string>(name, null);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.Get(name, defaultValue);

        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.Get(name, defaultValue);

        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.Get<IParcelable>(name, null) as Java.Lang.Object;

        public Java.Lang.Object GetParcelableExtra(string name, Java.Lang.Class clazz)
        {
            var value = GetParcelableExtra(name);
            return value != null && clazz.Type.IsInstanceOfType(value) ? value : null;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoAnimation = 0x10000,
        ClearTask = 0x8000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        ClearTop = 0x4000000,
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
