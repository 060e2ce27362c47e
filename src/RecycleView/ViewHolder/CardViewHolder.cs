using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A carousel card: a picture on a coloured top, the title on a coloured bottom, and the
    /// external-link and sustainability marks.
    /// </summary>
    public class CardViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; }
        public LinearLayout LayoutTop { get; }
        public ImageView IvTop { get; }
        public ImageView ExternalLinkIcon { get; }
        public LinearLayout LayoutBottom { get; }
        public ImageView IvGreenCredentials { get; }

        public CardViewHolder(View itemView) : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.tv_card_title);
            LayoutTop = itemView.FindViewById<LinearLayout>(Resource.Id.ll_card_top);
            IvTop = itemView.FindViewById<ImageView>(Resource.Id.iv_card_top);
            ExternalLinkIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_external_link);
            LayoutBottom = itemView.FindViewById<LinearLayout>(Resource.Id.ll_card_bottom);
            IvGreenCredentials = itemView.FindViewById<ImageView>(Resource.Id.iv_green_credentials);
        }
    }
}
