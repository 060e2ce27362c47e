/*
 * Lists the videos in a media model as selectable cards, each with a radio button, a title and a
 * thumbnail loaded asynchronously from a cache. The host activity is held only through a weak
 * reference, and each call into it is skipped once it has been collected. Selection is one index:
 * while none is chosen, binding picks the first bound row matching the host's previously selected
 * id or marked default and reports it. Taps read the holder's current position, move the selection
 * and redraw only the old and new rows.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;

namespace SelveTor.Droid.RecycleView.Adapter;

internal class PB2AddAVideoAdapter : RecyclerViewAdapterBase
{
    /// <summary>
    /// Weak, so the adapter does not keep the activity alive; Parent yields null once it has been
    /// collected or was never set.
    /// </summary>
    private WeakReference<JourneyPennyBlack.PB2AddVideoActivity> _parentReference;
    private JourneyPennyBlack.PB2AddVideoActivity Parent
    {
        get
        {
            if (_parentReference is not null && _parentReference.TryGetTarget(out var target))
                return target;

            return null;
        }
        set { _parentReference = new WeakReference<JourneyPennyBlack.PB2AddVideoActivity>(value); }
    }

    PennyBlackMediasModel _model;
    /// <summary>
    /// -1 means nothing is selected yet, which is what lets OnBindViewHolder pick an initial row.
    /// </summary>
    int currentSelectedIndex = -1;
    int previousSelectedIndex = -1;

    public PB2AddAVideoAdapter(JourneyPennyBlack.PB2AddVideoActivity activity)
    {
        Parent = activity;
    }

    /// <summary>
    /// Zero until UpdateList supplies a model with a media list, so nothing is bound before then.
    /// </summary>
    public override int ItemCount => _model?.Medias?.Count ?? 0;

    public override int GetItemViewType(int position)
    {
        return Resource.Layout.recycler_row_layout_add_a_video;
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_row_layout_add_a_video, parent, false);
        var viewHolder = new PB2AddAVideoViewHolder(itemView);

        // Handlers are attached once per holder and look up the position at tap time, so they stay
        // correct after the holder is recycled.
        viewHolder.ll_add_video_radio_select.Click += (sender, e) =>
        {
            var position = viewHolder.BindingAdapterPosition;
            // BindingAdapterPosition can be -1 (NO_POSITION) while the list is changing, so
            // such taps are ignored.
            if (position == RecyclerView.NoPosition)
                return;
            this.UpdateSelectedRow(position);
            Parent?.SetChosenMedia(_model.Medias[position]);
        };
        viewHolder.rb_add_a_video.Click += (sender, e) =>
        {
            var position = viewHolder.BindingAdapterPosition;
            if (position == RecyclerView.NoPosition)
                return;
            this.UpdateSelectedRow(position);
            Parent?.SetChosenMedia(_model.Medias[position]);
        };

        // Tapping the thumbnail also moves the selection, then asks the host to play that video.
        viewHolder.fl_play_thumbnail_select.Click += (sender, e) =>
        {
            var position = viewHolder.BindingAdapterPosition;
            if (position == RecyclerView.NoPosition)
                return;
            this.UpdateSelectedRow(position);
            Parent?.GoToPlayVideo(_model.Medias[position]);
        };
        return viewHolder;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is PB2AddAVideoViewHolder vh)
        {
            var data = _model.Medias[position];

            bool isSelected;

            if (currentSelectedIndex == -1)
            {
                // Only the first matching row bound while nothing is selected wins; once
                // currentSelectedIndex is set, later matching rows fall through to the plain index
                // comparison.
                if (data.Id == Parent?.PreviouslySelectedVideoId || data.IsDefault)
                {
                    isSelected = true;
                    currentSelectedIndex = position;
                    Parent?.SetChosenMedia(data);
                }
                else
                {
                    isSelected = currentSelectedIndex == position;
                }
            }
            else
            {
                isSelected = currentSelectedIndex == position;
            }

            vh.ll_card.SetBackgroundResource(isSelected ? Resource.Drawable.add_a_video_selected_border : Resource.Drawable.add_a_video_border);
            vh.rb_add_a_video.Checked = isSelected;
            vh.iv_play.SetImageResource(Resource.Drawable.ic_play_video);
            vh.rb_add_a_video.ButtonTintList = ContextCompat.GetColorStateList(Android.App.Application.Context, Resource.Drawable.rb_red_color_selector);
            vh.ll_inner_card.ClipToOutline = true;
            // Not awaited; a load that finishes after the holder was rebound is discarded.
            SetThumbnailAsync(vh.iv_thumbnail, vh.iv_play, data.Id);

            if (vh.ll_inner_card.LayoutParameters is LinearLayout.LayoutParams layoutParams)
            {
                if (Parent is not null)
                {
                    // A 2 dp margin marks the selected card and 1 dp the others, converted to
                    // pixels with the host as context; with no host the margins are left as they
                    // were.
                    var padding = ConvertionHelper.DensityToPixels(Parent, isSelected ? 2 : 1);
                    layoutParams.SetMargins(padding, padding, padding, padding);
                    vh.ll_inner_card.LayoutParameters = layoutParams;
                }
            }
            
            FontHelper.SetStyle(
                Android.App.Application.Context,
                vh.tv_video_description,
                data.Title,
                Library.SelveTor.Portable.Enums.FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Regular,
                Library.SelveTor.Shared.Helper.ColorHelper.BlackHex2A2A2D);
        }
    }

    private async Task SetThumbnailAsync(ImageView ivThumbnail, ImageView ivPlay, string id)
    {
        // The id is stored on the view before awaiting; if the view is rebound to another video
        // meanwhile, its tag changes and the check after the await drops this result.
        ivThumbnail.Tag = id;
        var model = await MonkeyCachePennyBlack.GetImage(HttpClientHelper.Instance, id);

        if (ivThumbnail.Tag?.ToString() != id)
            return;

        if(model is not null)
        {
            ivThumbnail.Visibility = ViewStates.Visible;
            ivPlay.Visibility = ViewStates.Visible;
            try
            {
                // A null bitmap leaves whatever image the view already had and only logs an event.
                Bitmap bitmap = ConvertionHelper.ConvertByteArrayToBitmapScaledByFactor(model, 3f);
                if (bitmap is not null)
                    ivThumbnail.SetImageBitmap(bitmap);
                else
                    SentryAnalyticsHelper.TrackEvent(typeof(PB2AddAVideoAdapter), "Bitmap is null");
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(PB2AddAVideoAdapter), ex);

                // On a conversion failure both thumbnail and play icon are hidden rather than
                // showing a broken image.
                ivThumbnail.Visibility = ViewStates.Gone;
                ivPlay.Visibility = ViewStates.Gone;
            }
        }
        else
        {
            ivThumbnail.SetImageResource(SelveTor.Droid.Resource.Drawable.ic_video_fallback);
        }
    }

    private void UpdateSelectedRow(int index)
    {
        // With current 2 and a tap on 5, previous becomes 2 and current 5, and rows 2 and 5 are
        // rebound; a tap on the selected row notifies that same row twice.
        if (currentSelectedIndex != -1)
        {
            previousSelectedIndex = currentSelectedIndex;
            currentSelectedIndex = index;

            NotifyItemChanged(previousSelectedIndex);
            NotifyItemChanged(currentSelectedIndex);
            return;
        }

        currentSelectedIndex = index;
        NotifyItemChanged(currentSelectedIndex);
    }

    internal void UpdateList(PennyBlackMediasModel model)
    {
        // Replaces the model but leaves currentSelectedIndex as it was.
        _model = model;
        NotifyDataSetChanged();
    }
}
