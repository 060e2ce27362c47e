/*
 * Keeps the biometric-login state in default shared preferences and the saved credentials in the
 * key chain. It also sends the user to the biometric opt-in page or to the home page after login
 * or registration, or from settings. AskToUseBiometrics reads and writes the don't-show-again
 * flag, so the opt-in page opens by itself only once. Before reading, the credential getters move
 * any values still stored under the old preference keys into the key chain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Preference;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.HelperGeneral
{
    public class BiometricsHelper
    {
        /// <summary>
        /// Request codes for activity results; callers compare incoming request codes against
        /// these, so each must stay distinct.
        /// </summary>
        public const int DevicePinCode = 111;
        public const int SelectCredentialsCode = 444;
        public const int SaveCredentialsCode = 555;
        public const int AskEnrolBiometricsCode = 777;

        private static readonly string KeyNoHardware = "biometrics_no_hardware";
        private static readonly string KeyDontShow = "biometrics_dont_show";

        private static readonly string
            KeyEmail = "biometrics_email"; //Obsoleted, use KeyChain instead see GetKeyChainValue

        private static readonly string
            KeyPassword = "biometrics_password"; //Obsoleted, use KeyChain instead see GetKeyChainValue

        private static readonly string KeyEnableLoginWithBiometrics = "biometrics_enable_login";

        /// <summary>
        /// Decision order: below Android M only the two login types go home and the others do
        /// nothing. The Settings type always opens the page for a result. Once the flag is set,
        /// LoginNotTicked and Home return silently and every other type goes home. Otherwise the
        /// flag is set and the page opens. For example, the first Home call opens the page and a
        /// second Home call does nothing.
        /// </summary>
        public static void AskToUseBiometrics(Activity activity, BiometricsActivity.BiometricsType biometricsType)
        {
            if (!VersionHelper.CheckSystemVersion(BuildVersionCodes.M))
            {
                if (biometricsType == BiometricsActivity.BiometricsType.LoginNotTicked ||
                    biometricsType == BiometricsActivity.BiometricsType.LoginTicked)
                {
                    GoToHomePage(activity);
                }

                return;
            }

            if (biometricsType == BiometricsActivity.BiometricsType.Settings)
            {
                GoToBiometricsPage(activity, biometricsType);
                return;
            }

            if (IsDontShowAgain(activity))
            {
                if (biometricsType == BiometricsActivity.BiometricsType.LoginNotTicked || biometricsType == BiometricsActivity.BiometricsType.Home)
                {
                    return;
                }

                //Otherwise they are coming from Registration and we wont bother them ever again about Biometrics
                GoToHomePage(activity);
                return;
            }

            //If here it is the first time they are seeing Biometrics
            SetDontShowAgain(activity);
            // The flag is already set at this point, so leaving the page without choosing still
            // stops later automatic prompts.
            GoToBiometricsPage(activity, biometricsType);
        }

        private static void GoToHomePage(Activity activity)
        {
            Intent intent = new Intent(activity, typeof(HomeMainMenuActivity));
            intent.PutExtra("UserEnteredLoginDetailsOrRegistered", true);
            // Started with the default None animation, which turns the transition off.
            TransitionHelper.StartActivity(activity, intent);
        }

        private static void GoToBiometricsPage(Activity activity, BiometricsActivity.BiometricsType biometricsType)
        {
            Intent intent = new Intent(activity, typeof(BiometricsActivity));
            // The type is passed as its enum name string, so the receiving activity has to parse
            // it back by name.
            intent.PutExtra(BiometricsActivity.KeyBiometricsType, biometricsType.ToString());
            if (biometricsType == BiometricsActivity.BiometricsType.Settings)
            {
                // Only the Settings type expects a result, which comes back under
                // SettingsResultCode.
                TransitionHelper.StartActivityForResult(activity, intent, BiometricsActivity.SettingsResultCode, animType: TransitionAnimationType.Fade);
                return;
            }
            TransitionHelper.StartActivity(activity, intent, animType: TransitionAnimationType.Fade);
        }

        /// <summary>
        /// Both values must be non-empty. Calling this also runs the legacy move in both getters.
        /// </summary>
        public static bool HasLoginDetails(Activity activity)
        {
            string email = GetEmail(activity);
            string password = GetPassword(activity);
            return !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password);
        }

        public static string GetEmail(Activity activity)
        {
            // One-time move: a value still under the old preference key is copied into the key
            // chain, overwriting any value already there, and the preference entry is removed.
            // Later calls read only the key chain.
            if (PreferenceManager.GetDefaultSharedPreferences(activity).Contains(KeyEmail))
            {
                var email = PreferenceManager.GetDefaultSharedPreferences(activity).GetString(KeyEmail, string.Empty);
                new KeyChainHelper().AddKeyChainValue("EmailBiometricsAuth", email);
                PreferenceManager.GetDefaultSharedPreferences(activity).Edit().Remove(KeyEmail).Commit();
            }
             
            return new KeyChainHelper().GetKeyChainValue("EmailBiometricsAuth").Key;
        }

        public static string GetPassword(Activity activity)
        {
            // Same move as GetEmail, for the password under its own key chain name.
            if (PreferenceManager.GetDefaultSharedPreferences(activity).Contains(KeyPassword))
            {
                var password = PreferenceManager.GetDefaultSharedPreferences(activity)
                    .GetString(KeyPassword, string.Empty);
                new KeyChainHelper().AddKeyChainValue("PasswordAuth", password);
                PreferenceManager.GetDefaultSharedPreferences(activity).Edit().Remove(KeyPassword).Commit();
            }
             
            return new KeyChainHelper().GetKeyChainValue("PasswordAuth").Key;
        }

        public static bool IsDontShowAgain(Activity activity)
        {
            return PreferenceManager.GetDefaultSharedPreferences(activity).GetBoolean(KeyDontShow, false);
        }

        /// <summary>
        /// Commit writes synchronously, so the flag is stored before any navigation that follows.
        /// </summary>
        public static void SetDontShowAgain(Activity activity)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(activity).Edit();
            editor.PutBoolean(KeyDontShow, true);
            editor.Commit();
        }

        public static bool HasNoBiometricsHardware(Activity activity)
        {
            return PreferenceManager.GetDefaultSharedPreferences(activity).GetBoolean(KeyNoHardware, false);
        }

        public static void SetNoBiometricsHardware(Activity activity)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(activity).Edit();
            editor.PutBoolean(KeyNoHardware, true);
            editor.Commit();
        }

        public static bool IsEnableLoginWithBiometrics(Activity activity)
        {
            return PreferenceManager.GetDefaultSharedPreferences(activity)
                .GetBoolean(KeyEnableLoginWithBiometrics, false);
        }

        public static void SetEnableLoginWithBiometrics(Activity activity, bool enable)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(activity).Edit();
            editor.PutBoolean(KeyEnableLoginWithBiometrics, enable);
            editor.Commit();
        }

        /// <summary>
        /// Null or empty values are skipped and leave the earlier saved value in place, so saving
        /// only an email keeps the old password.
        /// </summary>
        public static void SaveLoginDetails(Activity activity, string email, string password)
        {
            if (!string.IsNullOrEmpty(email))
            {
                new KeyChainHelper().AddKeyChainValue("EmailBiometricsAuth", email);
            }

            if (!string.IsNullOrEmpty(password))
            {
                new KeyChainHelper().AddKeyChainValue("PasswordAuth", password);
            }
        }
    }
}
