/*
 * Shows a dialog that cannot be dismissed and has two buttons. Both buttons call Continue, with
 * true or false. Continue stores that the offer has been seen, stores the user's biometric login
 * choice, and then starts the home menu activity. Because neither button nor dismissal can skip
 * Continue, every answer saves both settings before the user leaves.
 */
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// Offered once, after a login on a device with biometrics enrolled: biometric login can be
    /// turned on for next time. Either answer goes on to home.
    /// </summary>
    public class BiometricsDialog : DialogFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // With this false, the back key and taps outside the dialog cannot close it, so the
            // user can only leave through one of the two buttons.
            Cancelable = false;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AndroidX.AppCompat.App.AlertDialog.Builder(Activity)
                .SetTitle(StringResource.log_in_with_biometrics)
                .SetMessage(StringResource.use_your_biometrics_to_log_in_next_time)
                .SetPositiveButton(StringResource.enable_biometrics, (s, e) => Continue(true))
                .SetNegativeButton(StringResource.maybe_later, (s, e) => Continue(false))
                .Create();
        }

        private void Continue(bool enable)
        {
            // This runs for both answers, so choosing "maybe later" also stops the offer from
            // coming back. It is stored before the choice itself and before leaving the screen.
            BiometricsHelper.SetDontShowAgain(Activity);
            BiometricsHelper.SetEnableLoginWithBiometrics(Activity, enable);
            var intent = new Intent(Activity, typeof(HomeMainMenuActivity));
            // Every path through this dialog sets this extra to true. What the home activity does
            // with it is decided there.
            intent.PutExtra("UserEnteredLoginDetailsOrRegistered", true);
            TransitionHelper.StartActivity(Activity, intent, FooterViewType.None, TransitionAnimationType.None);
        }
    }
}
