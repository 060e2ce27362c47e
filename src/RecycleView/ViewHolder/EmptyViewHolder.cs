using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// The row of a list that loaded with nothing in it; the adapter sets the message.
    /// </summary>
    public class EmptyViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary tv_message { get; }

        public EmptyViewHolder(View itemView, Activity activity) : base(itemView)
        {
            tv_message = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_message);
        }
    }
}
