/*
 * Keeps the app's flags, consents, identifiers and delivery state as typed values in Android's
 * default shared preferences, with one constant key per setting. Every accessor goes through
 * Preferences, which uses the application context when no context is given, so calls with and
 * without a context read the same store. Writes use Apply, so the next read sees a new value at
 * once while the disk write happens later. Resetting a setting removes its key instead of writing
 * false, which returns its getter to the default it shows on a fresh install.
 */
using Android.App;
using Android.Content;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// The app's settings in the default shared preferences. Each getter's default is the state
    /// of a fresh install.
    /// </summary>
    public static class PreferencesHelper
    {
        /// <summary>
        /// Each key must always be read with the type it was written with, because the Android
        /// preferences store throws when, for example, a string value is read with GetBoolean.
        /// </summary>
        private const string KeepMeLoggedIn = "KeepMeLoggedIn";
        private const string AgreedTnC = "AgreedTnC";
        private const string AgreedPrivacyPolicy = "AgreedPrivacyPolicy";
        private const string OnboardingDontShowAgain = "OnboardingDontShowAgain";
        private const string OnboardingFirstInstall = "OnboardingFirstInstallRecorded";
        private const string InstallationId = "InstallationId";
        private const string DeviceNotificationsReminder = "DeviceNotificationsReminder";
        private const string HasUserJustRegistered = "HasUserJustRegistered";
        private const string IsFirstAppInstall = "IsFirstAppInstall";
        private const string IsFirstTimePushNotificationsScreenShown = "IsFirstTimePushNotificationsScreenShown";
        private const string Post15Point2Status = "Post15Point2Status";
        private const string Post_16_2 = "Post_16_2";
        private const string EpopLocationFirstLoad = "EpopLocationFirstLoad";
        private const string HelpOpeningHours = "HelpOpeningHours";
        private const string HasUserSeenCounterfeitStampsDialog = "HasUserSeenCounterfeitStampsDialog";
        private const string IsNearByAddress = "IsNearByAddress";
        private const string DeliveryPreferenceSafeplaceRenewflag = "DeliveryPreferenceSafeplaceRenewflag";
        private const string DeliveryPreferenceSafeplaceExpiryTime = "DeliveryPreferenceSafeplaceExpiryTime";
        private const string DeliveryPreferenceAccessibilityRenewflag = "DeliveryPreferenceAccessibilityRenewflag";
        private const string DeliveryPreferenceAccessibilityExpiryTime = "DeliveryPreferenceAccessibilityExpiryTime";

        /// <summary>
        /// Every accessor without a context parameter passes null, which becomes the application
        /// context here, so both kinds of call use the same default preferences file.
        /// </summary>
        private static ISharedPreferences Preferences(Context context = null)
        {
            return AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(context ?? Application.Context);
        }

        private static bool GetBool(string key, bool defaultValue, Context context = null) => Preferences(context).GetBoolean(key, defaultValue);

        private static void SetBool(string key, bool value, Context context = null) => Preferences(context).Edit().PutBoolean(key, value).Apply();

        /// <summary>
        /// All the keys are removed on one editor and applied together, so ClearDeliveryPreferences
        /// takes effect as a single change.
        /// </summary>
        private static void Remove(Context context, params string[] keys)
        {
            var editor = Preferences(context).Edit();
            foreach (string key in keys)
            {
                editor.Remove(key);
            }
            editor.Apply();
        }

        public static bool GetKeepMeLoggedIn(Context context) => GetBool(KeepMeLoggedIn, false, context);

        public static void SetKeepMeLoggedIn(Context context, bool value) => SetBool(KeepMeLoggedIn, value, context);

        public static bool GetAgreedTnC(Context context) => GetBool(AgreedTnC, false, context);

        public static void SetAgreedTnC(Context context, bool value) => SetBool(AgreedTnC, value, context);

        /// <summary>
        /// Removing the key, rather than storing false, makes GetAgreedTnC return its default of
        /// false until the user agrees again.
        /// </summary>
        public static void ResetAgreedTnC(Context context) => Remove(context, AgreedTnC);

        public static bool GetAgreedPrivacyPolicy(Context context) => GetBool(AgreedPrivacyPolicy, false, context);

        public static void SetAgreedPrivacyPolicy(Context context, bool value) => SetBool(AgreedPrivacyPolicy, value, context);

        public static void ResetAgreedPrivacyPolicy(Context context) => Remove(context, AgreedPrivacyPolicy);

        /// <summary>
        /// True on the first launch of an install, when nothing is stored yet; the launch is recorded, so
        /// later launches are not first. A new install had no version before 16.2, so its 16.2 step is done.
        /// </summary>
        public static bool GetOnboardingFirstInstall()
        {
            // The value is read before it is written, so only the very first call on an install
            // sees nothing stored. A second call in the same launch already returns false, so
            // callers must keep the result instead of asking again.
            bool first = !GetBool(OnboardingFirstInstall, false);
            SetBool(OnboardingFirstInstall, true);
            if (first)
            {
                // Clearing Post_16_2 here makes GetPost_16_2 return false on a fresh install, so
                // that step is skipped. When the key is already recorded, this branch is not taken
                // and Post_16_2 keeps its stored value.
                SetPost_16_2();
            }
            return first;
        }

        public static bool GetOnboardingDontShowAgain() => GetBool(OnboardingDontShowAgain, false);

        public static void SetOnboardingDontShowAgain() => SetBool(OnboardingDontShowAgain, true);

        public static void ResetOnboardingDontShowAgain() => Remove(null, OnboardingDontShowAgain);

        /// <summary>
        /// An empty stored string counts as no installation id, the same as a missing key.
        /// </summary>
        public static bool HasInstallationId() => !string.IsNullOrEmpty(GetInstallationId());

        public static string GetInstallationId() => Preferences().GetString(InstallationId, null);

        public static void SetInstallationId(string installationId) => Preferences().Edit().PutString(InstallationId, installationId).Apply();

        public static void ClearInstallationId() => Remove(null, InstallationId);

        /// <summary>
        /// When to next offer notifications, as DateTime ticks; "0" (long past) until set.
        /// </summary>
        public static string GetDeviceNotificationsReminder() => Preferences().GetString(DeviceNotificationsReminder, "0");

        /// <summary>
        /// The value is stored as given, with no format check, so it must be a string that the
        /// caller's own parsing of GetDeviceNotificationsReminder accepts.
        /// </summary>
        public static void SetDeviceNotificationsReminder(string ticks) => Preferences().Edit().PutString(DeviceNotificationsReminder, ticks).Apply();

        /// <summary>
        /// 0: nothing pending; 1: just registered; 2: the first home visit after registering is done.
        /// </summary>
        public static int GetHasUserJustRegistered() => Preferences().GetInt(HasUserJustRegistered, 0);

        /// <summary>
        /// The int is stored as given, and the getter returns 0 when nothing has ever been written.
        /// </summary>
        public static void SetHasUserJustRegistered(int value) => Preferences().Edit().PutInt(HasUserJustRegistered, value).Apply();

        /// <summary>
        /// Unlike most flags here, this one defaults to true, so a fresh install reports true until
        /// false is stored.
        /// </summary>
        public static bool GetIsFirstAppInstall() => GetBool(IsFirstAppInstall, true);

        public static void SetIsFirstAppInstall(bool value) => SetBool(IsFirstAppInstall, value);

        /// <summary>
        /// This flag also defaults to true until a caller stores false.
        /// </summary>
        public static bool GetIsFirstTimePushNotificationsScreenShown() => GetBool(IsFirstTimePushNotificationsScreenShown, true);

        public static void SetIsFirstTimePushNotificationsScreenShown(bool value) => SetBool(IsFirstTimePushNotificationsScreenShown, value);

        /// <summary>
        /// Whether the forced re-login of version 15.2 has been handled.
        /// </summary>
        public static bool GetPost15Point2Status(Context context) => GetBool(Post15Point2Status, false, context);

        /// <summary>
        /// This method only ever writes true, so nothing here turns the flag back to false short of
        /// clearing the preferences.
        /// </summary>
        public static void SetPost15Point2Status(Context context) => SetBool(Post15Point2Status, true, context);

        /// <summary>
        /// True while the location prompt introduced in 16.2 is still to be handled.
        /// </summary>
        public static bool GetPost_16_2() => GetBool(Post_16_2, true);

        /// <summary>
        /// It writes false, the opposite of the getter's default, so once set the step stays
        /// handled. GetOnboardingFirstInstall also calls it on a fresh install.
        /// </summary>
        public static void SetPost_16_2() => SetBool(Post_16_2, false);

        /// <summary>
        /// True until the location has been asked for once.
        /// </summary>
        public static bool GetEpopLocationFirstLoad() => GetBool(EpopLocationFirstLoad, true);

        /// <summary>
        /// This is one-way as well: after the call, GetEpopLocationFirstLoad returns false for
        /// good.
        /// </summary>
        public static void SetEpopLocationFirstLoad() => SetBool(EpopLocationFirstLoad, false);

        /// <summary>
        /// The last help opening hours received, as JSON; null until stored.
        /// </summary>
        public static string GetHelpOpeningHours(Context context) => Preferences(context).GetString(HelpOpeningHours, null);

        /// <summary>
        /// The JSON is stored without validation, so the reader parses it and must cope with null
        /// before the first save.
        /// </summary>
        public static void SetHelpOpeningHours(Context context, string json) => Preferences(context).Edit().PutString(HelpOpeningHours, json).Apply();

        public static bool GetHasUserSeenCounterfeitStampsDialog(Context context) => GetBool(HasUserSeenCounterfeitStampsDialog, false, context);

        public static void SetHasUserSeenCounterfeitStampsDialog(Context context, bool value) => SetBool(HasUserSeenCounterfeitStampsDialog, value, context);

        /// <summary>
        /// This flag belongs to the delivery preference state, so ClearDeliveryPreferences resets
        /// it to false along with the four keys below.
        /// </summary>
        public static void SetIsNearByAddress(Context context, bool value) => SetBool(IsNearByAddress, value, context);

        public static bool GetIsNearByAddress(Context context) => GetBool(IsNearByAddress, false, context);

        public static bool GetDeliveryPreferenceSafeplaceRenewflag(Context context) => GetBool(DeliveryPreferenceSafeplaceRenewflag, false, context);

        public static void SetDeliveryPreferenceSafeplaceRenewflag(Context context, bool value) => SetBool(DeliveryPreferenceSafeplaceRenewflag, value, context);

        /// <summary>
        /// The expiry is kept as text in whatever format the caller writes, and null means none was
        /// stored or it was cleared.
        /// </summary>
        public static string GetDeliveryPreferenceSafeplaceExpiryTime(Context context) => Preferences(context).GetString(DeliveryPreferenceSafeplaceExpiryTime, null);

        public static void SetDeliveryPreferenceSafeplaceExpiryTime(Context context, string value) => Preferences(context).Edit().PutString(DeliveryPreferenceSafeplaceExpiryTime, value).Apply();

        public static bool GetDeliveryPreferenceAccessibilityRenewflag(Context context) => GetBool(DeliveryPreferenceAccessibilityRenewflag, false, context);

        public static void SetDeliveryPreferenceAccessibilityRenewflag(Context context, bool value) => SetBool(DeliveryPreferenceAccessibilityRenewflag, value, context);

        public static string GetDeliveryPreferenceAccessibilityExpiryTime(Context context) => Preferences(context).GetString(DeliveryPreferenceAccessibilityExpiryTime, null);

        public static void SetDeliveryPreferenceAccessibilityExpiryTime(Context context, string value) => Preferences(context).Edit().PutString(DeliveryPreferenceAccessibilityExpiryTime, value).Apply();

        /// <summary>
        /// Forgets the delivery preference state of the user who logs out.
        /// </summary>
        public static void ClearDeliveryPreferences(Context context)
        {
            // Afterwards the near-by flag and both renew flags read false and both expiry times
            // read null, as on a fresh install. All other settings are left untouched.
            Remove(context, IsNearByAddress, DeliveryPreferenceSafeplaceRenewflag, DeliveryPreferenceSafeplaceExpiryTime,
                DeliveryPreferenceAccessibilityRenewflag, DeliveryPreferenceAccessibilityExpiryTime);
        }
    }
}
