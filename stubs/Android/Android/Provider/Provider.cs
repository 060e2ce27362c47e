// Stand-in for the Android platform: android.provider (settings intents and values, the media store, the calendar).
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionBiometricEnroll = "android.settings.BIOMETRIC_ENROLL";
        public const string ActionSecuritySettings = "android.settings.SECURITY_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
        public const string ExtraBiometricAuthenticatorsAllowed = "android.provider.extra.BIOMETRIC_AUTHENTICATORS_ALLOWED";

        public static class System
        {
            public const string FontScale = "font_scale";

            /// <summary>The device's settings: the font scale is the configuration's.</summary>
            public static float GetFloat(ContentResolver cr, string name, float def) =>
                name == FontScale ? Android.App.Application.Context?.Resources.Configuration.FontScale ?? def : def;
        }
    }

    public static class CalendarContract
    {
        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
        }
    }

    /// <summary>
    /// Empty here; Android's CallLog holds the Calls table and its columns.
    /// </summary>
    public static class CallLog
    {
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using var stream = cr.OpenInputStream(url);
                    using var bytes = new global::System.IO.MemoryStream();
                    stream.CopyTo(bytes);
                    return Android.Graphics.BitmapFactory.DecodeByteArray(bytes.ToArray(), 0, (int)bytes.Length);
                }
            }
        }
    }
}
