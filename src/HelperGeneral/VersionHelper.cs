using Android.OS;

namespace SelveTor.Droid.HelperGeneral
{
    public static class VersionHelper
    {
        /// <summary>
        /// True when the device runs the given Android version or a later one.
        /// </summary>
        public static bool CheckSystemVersion(BuildVersionCodes version)
        {
            return Build.VERSION.SdkInt >= version;
        }
    }
}
