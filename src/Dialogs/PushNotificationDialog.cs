using Android.OS;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// Shown once, before the system asks for the notification permission (Android 13 and later).
    /// The system's answer comes back to the activity's OnRequestPermissionsResult with
    /// RequestCode.
    /// </summary>
    public class PushNotificationDialog : DialogFragment
    {
        public const int RequestCode = 400;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Cancelable = false;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AndroidX.AppCompat.App.AlertDialog.Builder(Activity)
                .SetTitle(StringResource.get_instant_delivery_notifications)
                .SetMessage(StringResource.no_spam_only_tracking_notifications_)
                .SetPositiveButton(StringResource.continue_, (s, e) =>
                {
                    PreferencesHelper.SetIsFirstTimePushNotificationsScreenShown(false);
                    ActivityCompat.RequestPermissions(Activity, new[] { Android.Manifest.Permission.PostNotifications }, RequestCode);
                })
                .Create();
        }
    }
}
