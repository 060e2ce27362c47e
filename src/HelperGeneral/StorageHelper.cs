using Android.Content;

namespace SelveTor.Droid.HelperGeneral
{
    public static class StorageHelper
    {
        /// <summary>
        /// The app's external cache folder, or its internal cache folder when no external storage
        /// is mounted.
        /// </summary>
        public static Java.IO.File GetExternalCacheDirectory(Context context)
        {
            return context.ExternalCacheDir ?? context.CacheDir;
        }
    }
}
