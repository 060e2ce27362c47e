// Stand-in for the Android platform: android.content.Intent. An explicit intent names an activity class.
using System;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public Intent() { }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>The activity class an explicit intent starts.</summary>
        public Type ComponentType { get; set; }

        public Bundle Extras { get; internal set; }
    }
}
