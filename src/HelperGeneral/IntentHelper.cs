using Android.Content;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Reads and clears intent extras; a null intent has no keys.
    /// </summary>
    public static class IntentHelper
    {
        public static bool ContainsKey(this Intent intent, string key)
        {
            return intent != null && intent.HasExtra(key);
        }

        /// <summary>
        /// Removes the extra so a recreated activity does not act on it again.
        /// </summary>
        public static void ClearKey(Intent intent, string key)
        {
            intent?.RemoveExtra(key);
        }
    }
}
