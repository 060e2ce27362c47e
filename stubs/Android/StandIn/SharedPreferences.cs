// Stand-in for the Android platform: shared preferences, one JSON file per name under the device's data folder
// (shared_prefs/<name>.json), read once and written on Commit/Apply.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;

namespace StandIn
{
    public static class SharedPreferences
    {
        private static readonly Dictionary<string, Store> Open_ = new();

        public static string DefaultName => Device.PackageName + "_preferences";

        public static ISharedPreferences Open(string name)
        {
            lock (Open_)
            {
                if (!Open_.TryGetValue(name, out var store))
                {
                    Open_[name] = store = new Store(Path.Combine(Device.DataDirectory, "shared_prefs", name + ".json"));
                }
                return store;
            }
        }

        internal static void Forget()
        {
            lock (Open_)
            {
                Open_.Clear();
            }
        }

        private sealed class Store : Java.Lang.Object, ISharedPreferences
        {
            private readonly string file;
            internal readonly Dictionary<string, JsonElement> Values;

            public Store(string file)
            {
                this.file = file;
                Values = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) ?? new()
                    : new();
            }

            public bool Contains(string key)
            {
                lock (Values)
                {
                    return Values.ContainsKey(key);
                }
            }

            public string GetString(string key, string defValue)
            {
                lock (Values)
                {
                    // A stored value of another type gives defValue here, where Android throws
                    // ClassCastException; GetBoolean and GetInt below act the same way.
                    return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defValue;
                }
            }

            public bool GetBoolean(string key, bool defValue)
            {
                lock (Values)
                {
                    return Values.TryGetValue(key, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : defValue;
                }
            }

            public int GetInt(string key, int defValue)
            {
                lock (Values)
                {
                    return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defValue;
                }
            }

            public ISharedPreferencesEditor Edit() => new Editor(this);

            internal void Save(Dictionary<string, object> puts, HashSet<string> removes)
            {
                lock (Values)
                {
                    foreach (var key in removes)
                    {
                        Values.Remove(key);
                    }
                    foreach (var put in puts)
                    {
                        Values[put.Key] = JsonSerializer.SerializeToElement(put.Value);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, JsonSerializer.Serialize(Values));
                }
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly Store store;
            private readonly Dictionary<string, object> puts = new();
            private readonly HashSet<string> removes = new();

            public Editor(Store store) { this.store = store; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                if (value == null)
                {
                    return Remove(key);
                }
                puts[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                puts[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                puts[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                puts.Remove(key);
                removes.Add(key);
                return this;
            }

            public bool Commit()
            {
                store.Save(puts, removes);
                // This is always true here; Android returns false when the disk write fails, while
                // here such a failure throws.
                return true;
            }

            /// <summary>
            /// The file is written at once on the calling thread, where Android's apply updates
            /// memory and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
