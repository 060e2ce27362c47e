/*
 * Caches the views of one preview row, two text views, an image and a top and a bottom linear
 * layout, each found once by resource ID when the holder is built.
 */
using Android.Views;
using Android.Widget;
using SelveTor.Droid.CustomWidgets;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class TrackAnItemPreviewLayoutFourViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; private set; }

        public TextviewPrimary Message { get; private set; }

        public ImageView ImageView { get; private set; }

        public LinearLayout LinearLayoutTop { get; set; }

        public LinearLayout LinearLayoutBottom { get; set; }
        /// <summary>
        /// FindViewById returns null for an ID the inflated layout lacks, so any of the five
        /// properties may be null; LinearLayoutTop and LinearLayoutBottom keep public setters, the
        /// rest are assigned only here.
        /// </summary>
        public TrackAnItemPreviewLayoutFourViewHolder(View itemView) : base(itemView)
        {
            Title = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_title);
            Message = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_message);
            ImageView = itemView?.FindViewById<ImageView>(Resource.Id.image_view_intro_layout);
            LinearLayoutTop = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_top_row_shipping_dash);
            LinearLayoutBottom = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_bottom_rwo_shipping_dash);
        }
    }
}
