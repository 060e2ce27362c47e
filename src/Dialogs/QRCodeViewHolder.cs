/*
 * Holds the views of one qr_code_page_view page, found once when the holder is created, so
 * QRCodeAdapter only sets their contents when binding.
 */
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Dialogs
{
    internal class QRCodeViewHolder : RecyclerView.ViewHolder
    {
        public ImageView image_view_qr_code;
        public TextviewPrimary textview_recipient_name;
        public TextviewPrimary textview_date_printed;
        public TextviewPrimary textview_recipient_postcode;
        /// <summary>
        /// The carousel's share button draws this layout into the shared image, so only what it
        /// contains gets shared.
        /// </summary>
        public LinearLayout ll_share_wrapper;

        public QRCodeViewHolder(View view) : base(view)
        {
            image_view_qr_code = view.FindViewById<ImageView>(Resource.Id.image_view);
            textview_recipient_name = view.FindViewById<TextviewPrimary>(Resource.Id.title_name);
            textview_date_printed = view.FindViewById<TextviewPrimary>(Resource.Id.title_heading_date);
            textview_recipient_postcode = view.FindViewById<TextviewPrimary>(Resource.Id.title_postcode);
            textview_recipient_name = view.FindViewById<TextviewPrimary>(Resource.Id.title_name);
            ll_share_wrapper = view.FindViewById<LinearLayout>(Resource.Id.ll_share_wrapper);
        }
    }
}
