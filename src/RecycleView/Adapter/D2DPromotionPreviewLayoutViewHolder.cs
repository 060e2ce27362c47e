/*
 * View holder for a promotion card: it looks up the two linear layouts, the title and message text
 * views, and the image view once, when the row view is created.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.Adapter
{
    class D2DPromotionPreviewLayoutViewHolder : global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; private set; }
        public TextviewPrimary Message { get; private set; }
        public ImageView ImageView { get; private set; }
        public LinearLayout LinearLayoutTop { get;  set; }
        public LinearLayout LinearLayoutBottom { get;  set; }

        public D2DPromotionPreviewLayoutViewHolder(View itemView) : base(itemView)
        {
            // With a null itemView, or with ids missing from the layout, these properties stay
            // null, and the adapter's bind code uses them without checking.
            LinearLayoutTop = itemView?.FindViewById<LinearLayout>(Resource.Id.linearLayoutTop);
            LinearLayoutBottom = itemView?.FindViewById<LinearLayout>(Resource.Id.linearLayoutBottom);
            Title = itemView?.FindViewById<TextviewPrimary>(Resource.Id.txt_title);
            Message = itemView?.FindViewById<TextviewPrimary>(Resource.Id.txt_message);
            ImageView = itemView?.FindViewById<ImageView>(Resource.Id.iv_image);
        }
    }
}
