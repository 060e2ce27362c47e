using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption.Anon;

namespace Library.SelveTor.Shared.Encryption
{
    /// <summary>
    /// The device's private key/value store of secrets (tokens, client ids). Each name holds a
    /// pair: Key is the stored value, Value its second part (for "Bearer", the scheme).
    /// </summary>
    public class KeyChainHelper
    {
        private const string StoreName = "selvetor_keychain";

        private class Entry
        {
            public string Key { get; set; }

            public string Value { get; set; }
        }

        private static ISharedPreferences Store => Application.Context.GetSharedPreferences(StoreName, FileCreationMode.Private);

        /// <summary>
        /// The pair stored under the name; both parts null when nothing is stored.
        /// </summary>
        public KeyValuePair<string, string> GetKeyChainValue(string name)
        {
            var entry = JsonHelper.Deserialize<Entry>(Store.GetString(name, null));
            return new KeyValuePair<string, string>(entry?.Key, entry?.Value);
        }

        public void AddKeyChainValue(string name, string key, string value = null)
        {
            Store.Edit().PutString(name, JsonHelper.Serialize(new Entry { Key = key, Value = value })).Commit();
        }

        public void RemoveKeyChainValue(string name)
        {
            Store.Edit().Remove(name).Commit();
        }

        public static string AnonTokenName(AnonTokenType tokenType) => "AnonToken_" + (int)tokenType;

        /// <summary>
        /// The guest token of that type, with its expiry (stored in the current culture's format);
        /// null when none is stored.
        /// </summary>
        public AnonToken GetAnonToken(AnonTokenType tokenType)
        {
            var entry = GetKeyChainValue(AnonTokenName(tokenType));
            if (string.IsNullOrEmpty(entry.Key) || !System.DateTime.TryParse(entry.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var expiry))
            {
                return null;
            }
            return new AnonToken { Value = entry.Key, ExpirationTime = expiry };
        }
    }
}
