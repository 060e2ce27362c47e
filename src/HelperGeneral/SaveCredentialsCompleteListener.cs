using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Task = Android.Gms.Tasks.Task;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// After a password is saved to the device's credential store: when the store needs the user
    /// to confirm, its confirmation screen is started, and its answer returns to the activity with
    /// BiometricsHelper.SaveCredentialsCode. Any other failure leaves nothing saved.
    /// </summary>
    public class SaveCredentialsCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        private readonly Activity activity;

        public SaveCredentialsCompleteListener(Activity activity)
        {
            this.activity = activity;
        }

        public void OnComplete(Task task)
        {
            if (!task.IsSuccessful && task.Exception is ResolvableApiException resolvable)
            {
                try
                {
                    resolvable.StartResolutionForResult(activity, BiometricsHelper.SaveCredentialsCode);
                }
                catch (IntentSender.SendIntentException)
                {
                }
            }
        }
    }
}
