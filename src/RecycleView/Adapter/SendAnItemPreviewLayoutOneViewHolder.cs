using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// A slide of the "how it works" carousels: picture on top, title and message below; some
    /// layouts also have a link row (arrow and link text) under the message, absent (null) in others.
    /// </summary>
    public class SendAnItemPreviewLayoutOneViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; }
        public TextviewPrimary Message { get; }
        public ImageView ImageView { get; }
        public LinearLayout LinearLayoutTop { get; }
        public LinearLayout LinearLayoutBottom { get; }
        public LinearLayout LinkLinearLayout { get; }
        public ImageView LinkImageView { get; }
        public TextviewPrimary LinkMessage { get; }

        public SendAnItemPreviewLayoutOneViewHolder(View itemView) : base(itemView)
        {
            Title = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_title);
            Message = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_message);
            ImageView = itemView?.FindViewById<ImageView>(Resource.Id.image_view_intro_layout);
            LinearLayoutTop = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_top_row_shipping_dash);
            LinearLayoutBottom = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_bottom_rwo_shipping_dash);
            LinkLinearLayout = itemView?.FindViewById<LinearLayout>(Resource.Id.linear_layout_intro_layout_link);
            LinkImageView = itemView?.FindViewById<ImageView>(Resource.Id.image_view_intro_layout_link);
            LinkMessage = itemView?.FindViewById<TextviewPrimary>(Resource.Id.text_intro_layout_link);
        }
    }
}
