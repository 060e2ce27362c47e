/*
 * Keeps the views of one tracked document row, including open and delete buttons and a sender
 * logo, so an adapter can fill and wire them on each bind. No listener is attached here. Because
 * holders are reused, any handler added to btn_acc_open or btn_acc_delete stays on that button
 * across items unless it is replaced.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A document sent under a passport application: its number, kind and status.
    /// </summary>
    public class TrackAnItemHmpoRecentlyTrackedViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout linear_layout_hmpo_recently { get; }
        public LinearLayout layout_hmpo_tracking_details { get; }
        /// <summary>
        /// Plain Android Button views, unlike the TextviewPrimary labels, so they are styled by the
        /// layout and not by this class.
        /// </summary>
        public Button btn_acc_open { get; }
        public Button btn_acc_delete { get; }
        public TextviewPrimary text_view_hmpo_id_or_name { get; }
        public TextviewPrimary text_hmpo_document_type { get; }
        public TextviewPrimary text_view_hmpo_delivery_estimate { get; }
        /// <summary>
        /// The logo keeps its last image when the holder is recycled, so the image must be set, or
        /// cleared, for every item bound.
        /// </summary>
        public ImageView image_view_sender_logo { get; }

        public TrackAnItemHmpoRecentlyTrackedViewHolder(View itemView, Activity activity) : base(itemView)
        {
            linear_layout_hmpo_recently = itemView.FindViewById<LinearLayout>(Resource.Id.linear_layout_hmpo_recently);
            layout_hmpo_tracking_details = itemView.FindViewById<LinearLayout>(Resource.Id.layout_hmpo_tracking_details);
            btn_acc_open = itemView.FindViewById<Button>(Resource.Id.btn_acc_open);
            btn_acc_delete = itemView.FindViewById<Button>(Resource.Id.btn_acc_delete);
            text_view_hmpo_id_or_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_hmpo_id_or_name);
            text_hmpo_document_type = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_hmpo_document_type);
            text_view_hmpo_delivery_estimate = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_hmpo_delivery_estimate);
            image_view_sender_logo = itemView.FindViewById<ImageView>(Resource.Id.image_view_sender_logo);
        }
    }
}
