/*
 * Adds a dictionary extension that returns the stored value for a key, or the caller's default
 * when the dictionary is null or lacks the key.
 */
using System.Collections.Generic;

namespace SelveTor.Droid.ArStamps.Views
{
    public static class DictionaryHelper
    {
        public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            if (dictionary != null && dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            return defaultValue;
        }
    }
}
