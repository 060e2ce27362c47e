/*
 * Shows proof-of-delivery cards, each with a title, optional subtitle, a share icon and either a
 * not-ready panel or the proof itself. A card whose Error is set shows the error message and, by
 * AutoRetry, a loading spinner or an info icon, with the share icon greyed and unclickable. A card
 * without error shows an SVG signature in a WebView and/or a photo from raw bytes or a bitmap,
 * plus additional text whose first ® is drawn as a small superscript. Holders report share taps by
 * position through OnShareClick, which passes the matching proof to the action given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.RecycleView.Adapter;

public class ProofOfDeliveryAdapter : RecyclerViewAdapterBase
{
    public override int ItemCount => _proofs.Count;

    private List<ProofOfDeliveryInfo> _proofs = new List<ProofOfDeliveryInfo>();
    /// <summary>
    /// Invoked with the proof at the tapped position; it is not null-checked here.
    /// </summary>
    private readonly Action<ProofOfDeliveryInfo> _shareAction;

    public ProofOfDeliveryAdapter(Action<ProofOfDeliveryInfo> shareAction)
    {
        _shareAction = shareAction;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is not TrackAnItemResultProofViewHolder viewHolder)
            return;

        var proofOfDelivery = _proofs.ElementAt(position);

        viewHolder.tv_proofs_title.Text = proofOfDelivery.Title;
        // Visibility follows IsSharable, while clickability and colour are reset here and changed
        // again below for error cards, since recycled holders keep earlier state.
        viewHolder.ImgShareIcon.Visibility = proofOfDelivery.IsSharable ? ViewStates.Visible : ViewStates.Gone;
        viewHolder.ImgShareIcon.Clickable = true;
        viewHolder.ImgShareIcon.SetColorFilter(ColorHelper.RedHexD40918);
        viewHolder.ImgShareIcon.ContentDescription = AccessibilityResource.share + StringResource.proof_of_delivery + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.button);

        if (proofOfDelivery.Error != null)
        {
            viewHolder.ImgShareIcon.Clickable = false;
            viewHolder.ImgShareIcon.SetColorFilter(ColorHelper.PlaceholderHintGreyHexC1C6C8);
            viewHolder.web_view_signature.Visibility = ViewStates.Gone;
            viewHolder.NotReadyHolder.Visibility = ViewStates.Visible;
            viewHolder.ErrorMessage.Text = proofOfDelivery.Error.ErrorMessage;

            if (!System.String.IsNullOrEmpty(proofOfDelivery.Subtitle))
            {
                viewHolder.tv_proofs_text.Visibility = ViewStates.Visible;
                viewHolder.tv_proofs_text.Text = proofOfDelivery.Subtitle;
            }
            else
            {
                viewHolder.tv_proofs_text.Visibility = ViewStates.Gone;
            }

            // Spinner and info icon are mutually exclusive: auto-retrying errors show the spinner,
            // others the info icon.
            viewHolder.LoadingIndicator.Visibility = proofOfDelivery.Error.AutoRetry ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.ImgInfoIcon.Visibility = proofOfDelivery.Error.AutoRetry ? ViewStates.Gone : ViewStates.Visible;

            viewHolder.ImageLayout.SetBackgroundColor(ColorHelper.RMGreyHexF0F0F0);
        }
        else
        {
            viewHolder.web_view_signature.Visibility = ViewStates.Visible;
            viewHolder.NotReadyHolder.Visibility = ViewStates.Gone;
            viewHolder.LoadingIndicator.Visibility = ViewStates.Gone;
            viewHolder.ImageLayout.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
  
            if (!System.String.IsNullOrEmpty(proofOfDelivery.Subtitle))
            {
                viewHolder.tv_proofs_text.Visibility = ViewStates.Visible;
                viewHolder.tv_proofs_text.Text = proofOfDelivery.Subtitle;
            }
            else
            {
                viewHolder.tv_proofs_text.Visibility = ViewStates.Gone;
            }

            if (!System.String.IsNullOrWhiteSpace(proofOfDelivery.ImageSvg))
            {
                // The SVG text is loaded as data with MIME type image/svg+xml and no base URL;
                // when present, the photo view is hidden.
                viewHolder.web_view_signature.LoadDataWithBaseURL(null, proofOfDelivery.ImageSvg, "image/svg+xml", "UTF-8", null);
                viewHolder.image_view_safe_place.Visibility = ViewStates.Gone;
            }

            if (proofOfDelivery.ImageByte != null)
            {
                // The result of the scaled copy is thrown away, so the full-size decode is shown.
                // DecodeByteArray gives null for bytes it can't decode; then no photo is shown.
                var bmp = Android.Graphics.BitmapFactory.DecodeByteArray(proofOfDelivery.ImageByte, 0, proofOfDelivery.ImageByte.Length);
                if (bmp != null)
                {
                    Android.Graphics.Bitmap.CreateScaledBitmap(bmp, 200, 100, false);
                    var bmpDrawable = new Android.Graphics.Drawables.BitmapDrawable(((App)Android.App.Application.Context).Resources, bmp);

                    viewHolder.image_view_safe_place.SetImageDrawable(bmpDrawable);
                    viewHolder.image_view_safe_place.Visibility = ViewStates.Visible;
                }
            }

            // Checked after ImageByte, so when both are set the bitmap replaces the decoded bytes.
            if (proofOfDelivery.ImageBitmap != null)
            {
                viewHolder.image_view_safe_place.SetImageBitmap(proofOfDelivery.ImageBitmap);
                viewHolder.image_view_safe_place.Visibility = ViewStates.Visible;
            }

            if (!System.String.IsNullOrEmpty(proofOfDelivery.AdditionalInfo))
            {
                viewHolder.tv_additional_info.Visibility = ViewStates.Visible;

                var registeredTrademark = proofOfDelivery.AdditionalInfo.IndexOf("®", StringComparison.Ordinal);
                // Only the first ® is styled, and only when it is not the first character; in
                // "Brand® note" it is at index 5, so the spans cover 5 to 6 and shrink it to 60%
                // as a superscript.
                if (registeredTrademark > 0)
                {
                    SpannableString spText = new SpannableString(proofOfDelivery.AdditionalInfo);
                    spText.SetSpan(new RelativeSizeSpan(0.6f), registeredTrademark, registeredTrademark + 1, SpanTypes.ExclusiveExclusive);
                    spText.SetSpan(new SuperscriptSpan(), registeredTrademark, registeredTrademark + 1, SpanTypes.ExclusiveExclusive);
                    viewHolder.tv_additional_info.TextFormatted = spText;
                }
                else
                {
                    viewHolder.tv_additional_info.Text = proofOfDelivery.AdditionalInfo;
                }
            }
            else
            {
                viewHolder.tv_additional_info.Visibility = ViewStates.Gone;
            }
        }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // The holder gets OnShareClick as its callback and hands it a position on tap.
        return new TrackAnItemResultProofViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_row_track_an_item_proof, parent, false), OnShareClick);
    }

    public void Update(List<ProofOfDeliveryInfo> proofs)
    {
        _proofs = proofs;
        NotifyDataSetChanged();
    }

    private void OnShareClick(int position)
    {
        // Indexes the current list directly, so a position from before an Update can point at
        // another proof or throw.
        _shareAction(_proofs[position]);
    }
}
