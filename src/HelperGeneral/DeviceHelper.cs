using Android.App;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Screen size of the activity's display in pixels.
    /// </summary>
    public static class DeviceHelper
    {
        public static int GetWidth(this Activity activity)
        {
            return activity.Resources.DisplayMetrics.WidthPixels;
        }

        public static int GetHeight(this Activity activity)
        {
            return activity.Resources.DisplayMetrics.HeightPixels;
        }
    }
}
