// Stand-in for the Android platform: android.os.Bundle, a typed key/value map.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new();

        public Bundle() { }
    }
}
