using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// The row of a list that failed to load: the error text and a reload button.
    /// </summary>
    public class LoadingErrorViewHolder : RecyclerView.ViewHolder
    {
        public ImageView button_loading_error { get; }
        public TextviewPrimary text_view_loading_error { get; }

        public LoadingErrorViewHolder(View itemView, Activity activity) : base(itemView)
        {
            button_loading_error = itemView.FindViewById<ImageView>(Resource.Id.iv_error_reload);
            text_view_loading_error = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_loading_error);
        }

        /// <summary>The button starts upright again each time it is shown after a reload spin.</summary>
        public void ShowButtonLoadingError()
        {
            button_loading_error.Rotation = 0;
            button_loading_error.Visibility = ViewStates.Visible;
        }

        public void HideButtonLoadingError()
        {
            button_loading_error.Visibility = ViewStates.Gone;
        }
    }
}
