/*
 * Caches the five views of the collection slide when the row is created, so the adapter can set
 * texts, picture and background layouts on every bind without new lookups. FindViewById gives null
 * for an id the layout lacks, and the matching property then stays null for the holder's whole
 * life. Binding code must therefore check before it uses that property.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The send guide's collection slide: picture on top, title and message below.
    /// </summary>
    public class SendAnItemPreviewLayoutTwoViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; }
        public TextviewPrimary Message { get; }
        public ImageView ImageView { get; }
        public LinearLayout LinearLayoutTop { get; }
        public LinearLayout LinearLayoutBottom { get; }

        /// <summary>
        /// The lookups use the same ids as the other preview holders, so one slide layout can serve
        /// any of them.
        /// </summary>
        public SendAnItemPreviewLayoutTwoViewHolder(View itemView) : base(itemView)
        {
            Title = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_title);
            Message = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_message);
            ImageView = itemView?.FindViewById<ImageView>(Resource.Id.image_view_intro_layout);
            LinearLayoutTop = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_top_row_shipping_dash);
            LinearLayoutBottom = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_bottom_rwo_shipping_dash);
        }
    }
}
