/*
 * Holds one proof of delivery row. The constructor finds its views by resource ID, and a tap on
 * the share icon reports the row's current adapter position to the onShareClick callback.
 */
using System;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A proof of delivery: the signature or safe-place photo, or why it is not there yet, with a
    /// share icon.
    /// </summary>
    public class TrackAnItemResultProofViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary tv_proofs_title { get; }
        public TextviewPrimary tv_proofs_text { get; }
        public TextviewPrimary tv_additional_info { get; }
        public TextviewPrimary ErrorMessage { get; }
        public ImageView ImgShareIcon { get; }
        public ImageView ImgInfoIcon { get; }
        public ImageView image_view_safe_place { get; }
        public WebView web_view_signature { get; }
        public LinearLayout NotReadyHolder { get; }
        public LinearLayout ImageLayout { get; }
        public ProgressBar LoadingIndicator { get; }

        public TrackAnItemResultProofViewHolder(View itemView, Action<int> onShareClick) : base(itemView)
        {
            tv_proofs_title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_proofs_title);
            tv_proofs_text = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_proofs_text);
            tv_additional_info = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_additional_info);
            // Several properties have names that differ from their IDs: ErrorMessage comes from
            // tv_error_message and ImgShareIcon from iv_share, for example.
            ErrorMessage = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_error_message);
            ImgShareIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_share);
            ImgInfoIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_info);
            image_view_safe_place = itemView.FindViewById<ImageView>(Resource.Id.image_view_safe_place);
            web_view_signature = itemView.FindViewById<WebView>(Resource.Id.web_view_signature);
            NotReadyHolder = itemView.FindViewById<LinearLayout>(Resource.Id.ll_not_ready);
            ImageLayout = itemView.FindViewById<LinearLayout>(Resource.Id.ll_image);
            LoadingIndicator = itemView.FindViewById<ProgressBar>(Resource.Id.progress_bar_loading);
            ImgShareIcon.Click += (sender, e) =>
            {
                // The position is read at tap time, not at construction, so a recycled holder
                // reports the row it now shows; it is NoPosition while the holder is unbound or
                // its item is being removed, and such taps are dropped.
                if (BindingAdapterPosition != RecyclerView.NoPosition)
                {
                    // BindingAdapterPosition counts within the adapter that bound this holder,
                    // which differs from the whole list's position when adapters are concatenated.
                    onShareClick?.Invoke(BindingAdapterPosition);
                }
            };
        }
    }
}
