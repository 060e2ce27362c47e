// Stand-in for AndroidX Preference: PreferenceManager's default shared preferences (<package>_preferences).
using Android.Content;

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            StandIn.SharedPreferences.Open(StandIn.SharedPreferences.DefaultName);
    }
}
