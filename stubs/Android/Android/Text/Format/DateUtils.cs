// Stand-in for the Android platform: android.text.format, a namespace the app imports and calls nothing from.
namespace Android.Text.Format
{
    public static class DateUtils
    {
    }
}
