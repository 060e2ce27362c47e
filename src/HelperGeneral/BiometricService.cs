/*
 * Runs the strong-biometric login prompt for a BaseActivity and reports the outcome through two
 * public Action fields that the caller assigns before calling Authenticate. The prompt and its
 * callback are created once, in the constructor. Authenticate checks the device's biometric status
 * and then does one of three things: shows the prompt, reports failure, or offers to open the
 * system enrolment or security settings. A successful scan stores the biometric-login preferences
 * through BiometricsHelper before the success action runs.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.Biometric;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Registration.Views;

namespace SelveTor.Droid.HelperGeneral
{
    public class BiometricService
    {
        public BiometricService(BaseActivity context)
        {
            this.activity = context;
            // Created once; every Authenticate call reuses this prompt and its callback
            // subscriptions.
            this.biometricPrompt = this.CreateBiometricPrompt();
        }

        public Action AuthSuceededAction;
        public Action AuthFailedAction;
        private BaseActivity activity;
        private BiometricPrompt biometricPrompt;

        /// <summary>
        /// An unknown status counts as enrolled, so this returns true both when strong biometrics
        /// are ready and when the system cannot tell.
        /// </summary>
        public bool HasBiometricsEnrolled()
        {
            BiometricManager manager = BiometricManager.From(this.activity);
            int canAuthenticate = manager.CanAuthenticate(
                BiometricManager.Authenticators.BiometricStrong);
            return canAuthenticate == BiometricManager.BiometricSuccess
                   || canAuthenticate == BiometricManager.BiometricStatusUnknown;
        }

        public void AskToUseBiometrics()
        {
            FragmentTransaction ft = this.activity.SupportFragmentManager.BeginTransaction();
            BiometricsDialog newFragment = new BiometricsDialog();
            newFragment.Show(ft, "biometrics_dialog");
        }

        private BiometricPrompt CreateBiometricPrompt()
        {
            // The main-thread executor makes the handlers below run on the UI thread, where they
            // show dialogs.
            var executor = ContextCompat.GetMainExecutor(this.activity);
            BiometricsAuthCallBack authCallback = new BiometricsAuthCallBack();
            authCallback.AuthSucceeded += this.Callback_AuthSucceeded;
            authCallback.AuthFailed += this.AuthCallback_AuthFailed;
            BiometricPrompt prompt =
                new BiometricPrompt(this.activity, executor, authCallback);
            return prompt;
        }

        /// <summary>
        /// The int is the BiometricPrompt error code. Lockout and the negative button raise
        /// AuthFailedAction; lockout also shows a dialog first. Any other error code is ignored
        /// here.
        /// </summary>
        private void AuthCallback_AuthFailed(object sender, int e)
        {
            switch (e)
            {
                case BiometricPrompt.ErrorLockout:
                    TooltipDialog.ShowOkDialog(this.activity, "Too many attempts",
                        "Try again later", () => { });
                    this.AuthFailedAction?.Invoke();
                    break;
                case BiometricPrompt.ErrorNegativeButton:
                    this.AuthFailedAction?.Invoke();
                    break;
            }
        }

        private void Callback_AuthSucceeded(object sender, System.EventArgs e)
        {
            // Both flags are written before the success action runs, so that action already sees
            // biometric login enabled and the don't-show-again flag set.
            BiometricsHelper.SetDontShowAgain(this.activity);
            BiometricsHelper.SetEnableLoginWithBiometrics(this.activity, true);
            this.AuthSuceededAction?.Invoke();
        }

        private BiometricPrompt.PromptInfo CreateBiometricPromptInfo()
        {
            // Confirmation after a passive match is turned off. The negative button is the one
            // AuthCallback_AuthFailed reports as a failure.
            var info = new BiometricPrompt.PromptInfo.Builder()
                .SetTitle(StringResource.selvetor)
                .SetSubtitle(StringResource.biometrics_credentials)
                .SetDescription(StringResource.log_in_into_)
                .SetConfirmationRequired(false)
                .SetNegativeButtonText(StringResource.log_in_with_)
                .Build();
            return info;
        }

        public void Authenticate()
        {
            BiometricPrompt.PromptInfo promptInfo = CreateBiometricPromptInfo();
            BiometricManager biometricManager = BiometricManager.From(this.activity);
            int canAuthenticate = biometricManager
                .CanAuthenticate(BiometricManager.Authenticators.BiometricStrong);

            Intent enrolIntent;
            // From Android R the intent opens biometric enrolment limited to strong
            // authenticators; older versions open the general security settings screen instead.
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.R))
            {
                enrolIntent = new Intent($"{Android.Provider.Settings.ActionBiometricEnroll}");
                enrolIntent.PutExtra(Android.Provider.Settings.ExtraBiometricAuthenticatorsAllowed,
                    BiometricManager.Authenticators.BiometricStrong);
            }
            else
            {
                canAuthenticate = biometricManager.CanAuthenticate(BiometricManager.Authenticators.BiometricStrong);
                enrolIntent = new Intent($"{Android.Provider.Settings.ActionSecuritySettings}");
            }

            // With no biometrics enrolled, the status is BiometricErrorNoneEnrolled, so the user
            // sees the enrolment dialog instead of the prompt. Statuses not listed here, such as a
            // required security update, do nothing, and neither action fires.
            switch (canAuthenticate)
            {
                case BiometricManager.BiometricSuccess:
                    this.biometricPrompt.Authenticate(promptInfo);
                    break;
                case BiometricManager.BiometricErrorHwUnavailable:
                case BiometricManager.BiometricErrorNoHardware:
                    this.AuthFailedAction?.Invoke();
                    break;
                case BiometricManager.BiometricErrorNoneEnrolled:
                    this.RequestBiometricsEnroll(enrolIntent);
                    break;
                case BiometricManager.BiometricStatusUnknown:
                    this.RequestBiometricsEnroll(enrolIntent);
                    break;
            }
        }

        /// <summary>
        /// The positive button starts settings with AskEnrolBiometricsCode, so the result goes back
        /// to the activity's result handling, not to this service. The negative button reports
        /// failure.
        /// </summary>
        private void RequestBiometricsEnroll(Intent biometricsSettingIntent)
        {
            TooltipDialog noBiometrics = new TooltipDialog(this.activity, StringResource.biometrics_not_set,
                StringResource.choose_from_the_available_options);
            noBiometrics.AddPositiveButton(this.activity, StringResource.set_biometrics,
                () => { this.activity.StartActivityForResult(biometricsSettingIntent, BiometricsHelper.AskEnrolBiometricsCode); });
            noBiometrics.AddNegativeButton(this.activity, StringResource.log_in_with_,
                () => { this.AuthFailedAction?.Invoke(); });
            noBiometrics.Show();
        }
    }
}
