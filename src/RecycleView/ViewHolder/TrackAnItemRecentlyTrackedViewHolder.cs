/*
 * Holds one row of the recently tracked list. The constructor looks up each child view it exposes
 * once, by resource ID, and keeps it in a read-only property. The list's adapter then writes text,
 * images and visibility into those properties for whichever item the row is bound to. Because
 * RecyclerView reuses holders, nothing set on these views belongs to one item: whatever one bind
 * changes stays in place for the next item unless that bind sets it again.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A tracked item of the list: its name or number, status, estimate and sender, the delete
    /// page's checkbox, and the open and delete buttons offered to accessibility services.
    /// </summary>
    public class TrackAnItemRecentlyTrackedViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Each property is assigned only in the constructor, so a holder keeps the same view
        /// objects for its whole life; FindViewById returns null when the layout has no view with
        /// that ID, and the property is then null.
        /// </summary>
        public LinearLayout linear_layout_recently { get; }
        public LinearLayout linear_layout_recently_results_root { get; }
        public LinearLayout layout_tracking_details { get; }
        public LinearLayout ll_checkbox { get; }
        public CheckBox checkbox { get; }
        public Button btn_acc_open { get; }
        public Button btn_acc_delete { get; }
        public ImageView iv_arrow { get; }
        public View viewDividerDelete { get; }
        public View viewDividerTrack { get; }
        public TextviewPrimary text_view_id_or_name { get; }
        public TextviewPrimary text_event_status { get; }
        public TextviewPrimary text_view_delivery_estimate { get; }
        public LinearLayout ll_newly_added { get; }
        public TextviewPrimary tv_newly_added { get; }
        public ImageView image_view_sender_logo { get; }
        public TextviewPrimary text_view_sender_name { get; }
        public LinearLayout ll_untracked_service { get; }
        public TextviewPrimary tv_untracked_service { get; }
        public TextviewPrimary tv_tracking_service { get; }

        public TrackAnItemRecentlyTrackedViewHolder(View itemView, Activity activity) : base(itemView)
        {
            // Bound from the element_items_tracked ID, the only property here whose name differs
            // from its ID.
            linear_layout_recently = itemView.FindViewById<LinearLayout>(Resource.Id.element_items_tracked);
            linear_layout_recently_results_root = itemView.FindViewById<LinearLayout>(Resource.Id.linear_layout_recently_results_root);
            layout_tracking_details = itemView.FindViewById<LinearLayout>(Resource.Id.layout_tracking_details);
            ll_checkbox = itemView.FindViewById<LinearLayout>(Resource.Id.ll_checkbox);
            // The checkbox and its container ll_checkbox are separate views, so the container's
            // visibility and the box's checked state are set independently.
            checkbox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);
            btn_acc_open = itemView.FindViewById<Button>(Resource.Id.btn_acc_open);
            btn_acc_delete = itemView.FindViewById<Button>(Resource.Id.btn_acc_delete);
            iv_arrow = itemView.FindViewById<ImageView>(Resource.Id.iv_arrow);
            // The two dividers are looked up untyped and kept as plain View, so only View members
            // such as Visibility are available on them.
            viewDividerDelete = itemView.FindViewById(Resource.Id.viewDividerDelete);
            viewDividerTrack = itemView.FindViewById(Resource.Id.viewDividerTrack);
            text_view_id_or_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_id_or_name);
            text_event_status = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_event_status);
            text_view_delivery_estimate = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_delivery_estimate);
            ll_newly_added = itemView.FindViewById<LinearLayout>(Resource.Id.ll_newly_added);
            tv_newly_added = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_newly_added);
            image_view_sender_logo = itemView.FindViewById<ImageView>(Resource.Id.image_view_sender_logo);
            text_view_sender_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_sender_name);
            ll_untracked_service = itemView.FindViewById<LinearLayout>(Resource.Id.ll_untracked_service);
            tv_untracked_service = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_untracked_service);
            tv_tracking_service = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_tracking_service);
        }
    }
}
