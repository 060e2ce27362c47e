// Stand-in for the Android platform: android.content.SharedPreferences and its editor (kept by StandIn.SharedPreferences).
namespace Android.Content
{
    /// <summary>
    /// Offers fewer reads than Android's: no long, float or string-set getters and no change
    /// listeners.
    /// </summary>
    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();

        void Apply();
    }
}
