/*
 * View holder that looks up a title, two message text views, an image view and top and bottom
 * linear layouts by id from the given row view.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class DeliveryPreferencesPreviewLayoutOneViewHolder : global::AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; private set; }
        public TextviewPrimary Message { get; private set; }
        public TextviewPrimary Message2 { get; private set; }

        public ImageView ImageView { get; private set; }
        public LinearLayout LinearLayoutTop { get; set; }
        public LinearLayout LinearLayoutBottom { get; set; }

        public DeliveryPreferencesPreviewLayoutOneViewHolder(View itemView) : base(itemView)
        {
            // Each lookup is null-conditional, so a null itemView leaves every property null;
            // missing ids give null as well.
            Title = itemView?.FindViewById<TextviewPrimary>(Resource.Id.txt_title);
            Message = itemView?.FindViewById<TextviewPrimary>(Resource.Id.txt_message);
            Message2 = itemView?.FindViewById<TextviewPrimary>(Resource.Id.txt_message2);
            ImageView = itemView?.FindViewById<ImageView>(Resource.Id.iv_image);
            // Unlike the text and image properties, the two layout properties have public setters,
            // so code outside the holder can replace them.
            LinearLayoutTop = itemView?.FindViewById<LinearLayout>(Resource.Id.linearLayoutTop);
            LinearLayoutBottom = itemView?.FindViewById<LinearLayout>(Resource.Id.linearLayoutBottom);
        }
    }
}
