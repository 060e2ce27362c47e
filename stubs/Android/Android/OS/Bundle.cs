// Stand-in for the Android platform: android.os.Bundle, a typed key/value map (also an Intent's extras).
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Values = new();

        public Bundle() { }

        public bool ContainsKey(string key) => key != null && Values.ContainsKey(key);

        public void Remove(string key) => Values.Remove(key);

        /// <summary>
        /// Put with a null key throws ArgumentNullException here, because Dictionary rejects null
        /// keys, whereas Android's Bundle accepts a null key.
        /// </summary>
        internal void Put(string key, object value) => Values[key] = value;

        internal T Get<T>(string key, T defaultValue) => key != null && Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => Put(key, value);

        public void PutBoolean(string key, bool value) => Put(key, value);

        public void PutInt(string key, int value) => Put(key, value);

        public void PutLong(string key, long value) => Put(key, value);

        public int GetInt(string key) => Get(key, 0);

        public long GetLong(string key) => Get(key, 0L);

        public string GetString(string key) => Get<string>(key, null);

        public string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public bool GetBoolean(string key) => Get(key, false);

        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
    }
}
