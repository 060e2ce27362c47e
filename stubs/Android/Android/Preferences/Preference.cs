// Stand-in for the Android platform: android.preference, whose namespace the app imports (it reads preferences through
// AndroidX.Preference.PreferenceManager); its settings-screen item is all it holds.
using Android.Content;

namespace Android.Preferences
{
    public class Preference : Java.Lang.Object
    {
        public Preference(Context context) { Context = context; }

        public Context Context { get; }
    }
}
