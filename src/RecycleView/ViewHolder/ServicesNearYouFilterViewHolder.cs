using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// An option of a services near you filter: a radio button with its text, checked when chosen.
    /// </summary>
    public class ServicesNearYouFilterViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_filter_row { get; }
        public RadioButton rb_filter { get; }

        public ServicesNearYouFilterViewHolder(View itemView) : base(itemView)
        {
            ll_filter_row = itemView.FindViewById<LinearLayout>(Resource.Id.ll_filter_row);
            rb_filter = itemView.FindViewById<RadioButton>(Resource.Id.rb_filter);
        }
    }
}
