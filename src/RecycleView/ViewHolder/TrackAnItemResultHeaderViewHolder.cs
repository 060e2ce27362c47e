/*
 * Holds the header row of a tracking result. The constructor finds its views by resource ID into
 * read-only properties, then sets three things that stay fixed for the holder's life: whether the
 * alias area is enabled, that the proof of delivery thumbnail starts hidden, and that a tap
 * anywhere on the row calls the keyboard handler. The adapter fills the remaining views each time
 * the holder is bound to a result.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// Top row of a tracking result: the item's name (editable where aliases are kept), status,
    /// progress image, proof of delivery thumbnail, options and banners. Guests, who have no
    /// stored aliases, cannot open the name for editing.
    /// </summary>
    public class TrackAnItemResultHeaderViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The alias area holds an editable field, a read-only label, an error label with its info
        /// icon, edit and clear icons and a loading spinner; none of their visibility is set in
        /// this constructor.
        /// </summary>
        public RelativeLayout relative_layout_alias { get; }
        public EditTextPrimary edit_text_alias { get; }
        public TextviewPrimary text_view_alias { get; }
        public TextviewPrimary text_view_alias_error { get; }
        public ImageView image_view_alias_error_info { get; }
        public ImageView image_view_edit_alias { get; }
        public ImageView image_view_clear { get; }
        public ProgressBar progress_bar_alias_loading { get; }
        public ImageView iv_proof_of_delivery { get; }
        public ImageView iv_track_steps { get; }
        public ImageView iv_track_status { get; }
        public ImageView iv_track_status_delivered { get; }
        public Button btn_track_live { get; }
        /// <summary>
        /// A list nested inside the header; like any RecyclerView it draws nothing until an adapter
        /// and a layout manager are given to it.
        /// </summary>
        public RecyclerView rv_options_list { get; }
        public LinearLayout ll_tracking_service { get; }
        public TextviewPrimary tv_tracking_service { get; }
        public TextviewPrimary text_view_status_description { get; }
        public TextviewPrimary text_view_product_name { get; }
        public TextviewPrimary text_view_mail_piece_id { get; }
        public TextviewPrimary text_view_status_summary { get; }
        public TextviewPrimary text_view_estimated_delivery_window { get; }
        public LinearLayout ll_dog_awareness { get; }
        public LinearLayout ll_green_credentials { get; }
        public TextviewPrimary text_view_sender_name { get; }
        public ImageView image_view_sender_logo { get; }

        public TrackAnItemResultHeaderViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity, bool isAliasVisible) : base(itemView)
        {
            relative_layout_alias = itemView.FindViewById<RelativeLayout>(Resource.Id.relative_layout_alias);
            edit_text_alias = itemView.FindViewById<EditTextPrimary>(Resource.Id.edit_text_alias);
            text_view_alias = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_alias);
            text_view_alias_error = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_alias_error);
            image_view_alias_error_info = itemView.FindViewById<ImageView>(Resource.Id.image_view_alias_error_info);
            image_view_edit_alias = itemView.FindViewById<ImageView>(Resource.Id.image_view_edit_alias);
            image_view_clear = itemView.FindViewById<ImageView>(Resource.Id.image_view_clear);
            progress_bar_alias_loading = itemView.FindViewById<ProgressBar>(Resource.Id.progress_bar_alias_loading);
            iv_proof_of_delivery = itemView.FindViewById<ImageView>(Resource.Id.iv_proof_of_delivery);
            iv_track_steps = itemView.FindViewById<ImageView>(Resource.Id.iv_track_steps);
            iv_track_status = itemView.FindViewById<ImageView>(Resource.Id.iv_track_status);
            iv_track_status_delivered = itemView.FindViewById<ImageView>(Resource.Id.iv_track_status_delivered);
            btn_track_live = itemView.FindViewById<Button>(Resource.Id.btn_track_live);
            rv_options_list = itemView.FindViewById<RecyclerView>(Resource.Id.rv_options_list);
            ll_tracking_service = itemView.FindViewById<LinearLayout>(Resource.Id.ll_tracking_service);
            tv_tracking_service = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_tracking_service);
            text_view_status_description = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_status_description);
            text_view_product_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_product_name);
            text_view_mail_piece_id = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_mail_piece_id);
            text_view_status_summary = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_status_summary);
            text_view_estimated_delivery_window = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_estimated_delivery_window);
            ll_dog_awareness = itemView.FindViewById<LinearLayout>(Resource.Id.ll_dog_awareness);
            ll_green_credentials = itemView.FindViewById<LinearLayout>(Resource.Id.ll_green_credentials);
            text_view_sender_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_sender_name);
            image_view_sender_logo = itemView.FindViewById<ImageView>(Resource.Id.image_view_sender_logo);

            // Enabled is set from the constructor argument once, so the value holds for every
            // result this holder is later bound to; setting Enabled on a layout does not by itself
            // change the enabled state of its children.
            relative_layout_alias.Enabled = isAliasVisible;
            // Every new holder starts with the thumbnail Gone; if a bind makes it visible, a
            // recycled holder keeps it visible for the next result unless that bind hides it
            // again.
            iv_proof_of_delivery.Visibility = ViewStates.Gone;
            // Here the click is attached to the whole itemView, unlike the other holders, which
            // attach it to an inner root layout; a null handler makes the tap do nothing.
            itemView.Click += (sender, e) => hideKeyboardHandler?.Invoke(sender, e);
        }
    }
}
