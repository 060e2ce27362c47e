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

            public static float GetFloat(ContentResolver cr, string name, float def) => def;
        }
    }

    public static class CalendarContract
    {
        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
        }
    }

    public static class CallLog
    {
    }

    public static class MediaStore
    {
    }
}
