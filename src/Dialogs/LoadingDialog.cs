using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// A modal spinner over the activity while work is in progress. It cannot be cancelled by
    /// the user; only Hide closes it.
    /// </summary>
    public class LoadingDialog
    {
        private readonly Activity activity;
        private Dialog dialog;

        public LoadingDialog(Activity activity)
        {
            this.activity = activity;
        }

        public void Show()
        {
            if (activity == null || activity.IsFinishing || activity.IsDestroyed)
                return;

            if (dialog == null)
            {
                dialog = new Dialog(activity);
                dialog.SetContentView(LayoutInflater.From(activity).Inflate(Resource.Layout.dialog_loading, null));
                dialog.SetCancelable(false);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.Window?.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            }

            if (!dialog.IsShowing)
                dialog.Show();
        }

        public void Hide()
        {
            if (dialog != null && dialog.IsShowing)
                dialog.Dismiss();
        }
    }
}
