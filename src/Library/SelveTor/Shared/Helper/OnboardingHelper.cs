using System;
using Android.Content;
using Library.SelveTor.Portable.Enums;
using Microsoft.Maui.ApplicationModel;

namespace Library.SelveTor.Shared.Helper
{
    /// <summary>
    /// When the onboarding screens and guides show, and whether this launch follows an update.
    /// </summary>
    public static class OnboardingHelper
    {
        private const string LastRunVersionKey = "OnboardingLastRunVersion";
        private const string GuestOnboardingShownKey = "GuestOnboardingShown";
        private const string ShowMeHowItWorksKeyPrefix = "ShowMeHowItWorksShown_";

        private static Version previousVersion;
        private static bool versionChecked;
        private static bool onboardingShownThisLaunch;

        /// <summary>
        /// True on the first launch after updating from a version below the given one. The
        /// version of the previous launch is read once per launch, then the current one is stored.
        /// A fresh install is not an update.
        /// </summary>
        public static bool IsUpdatingToVersion(string version)
        {
            if (!versionChecked)
            {
                versionChecked = true;
                var preferences = AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                Version.TryParse(preferences.GetString(LastRunVersionKey, null), out previousVersion);
                preferences.Edit().PutString(LastRunVersionKey, AppInfo.Version.ToString()).Apply();
            }
            var target = Version.Parse(version);
            return previousVersion != null && previousVersion < target && AppInfo.Version >= target;
        }

        /// <summary>
        /// The logged-in onboarding shows once per launch until the user chooses not to see it again.
        /// </summary>
        public static bool ShouldShow(Context context)
        {
            if (onboardingShownThisLaunch || PreferencesHelper.GetOnboardingDontShowAgain())
            {
                return false;
            }
            onboardingShownThisLaunch = true;
            return true;
        }

        /// <summary>
        /// The guest onboarding shows once per install.
        /// </summary>
        public static bool ShouldGuestShow(Context context) => ShowOnce(context, GuestOnboardingShownKey);

        /// <summary>
        /// Each guide shows once per install, the first time its journey opens.
        /// </summary>
        public static bool ShouldShowMeHowItWorks(Context context, ShowMeHowItWorksType type) => ShowOnce(context, ShowMeHowItWorksKeyPrefix + type);

        private static bool ShowOnce(Context context, string key)
        {
            var preferences = AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(context);
            if (preferences.GetBoolean(key, false))
            {
                return false;
            }
            preferences.Edit().PutBoolean(key, true).Apply();
            return true;
        }
    }
}
