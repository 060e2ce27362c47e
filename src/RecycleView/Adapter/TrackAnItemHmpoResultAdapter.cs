/*
 * Feeds a RecyclerView with tracked items. When the list has no items it shows one placeholder row
 * (error, blank or empty); otherwise it shows one row per TrackingHmpoDetailsModel.
 * GetItemViewType returns a layout resource ID, which OnCreateViewHolder inflates directly and
 * OnBindViewHolder switches on, so all three must agree on the same IDs. Data arrives through
 * UpdateModelList or SetErrorLoadingString, while RemoveItem and UpdateItem patch single rows and
 * send matching notifications. Row taps and the retry button go to the IRecyclerViewButtonClick
 * listener, accessibility open and delete go to TrackAnItemActivity, and sender logos load
 * asynchronously after each bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using static Android.Webkit.WebSettings;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using ZXing.Mobile;
using ZXing.PDF417.Internal;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class TrackAnItemHmpoResultAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Receives row taps as the row layout's ID plus the position as a string, and retry taps
        /// as the retry button's ID alone.
        /// </summary>
        private readonly IRecyclerViewButtonClick iRecyclerViewButtonClick;
        /// <summary>
        /// A non-blank value makes GetItemViewType choose the error row ahead of any list state;
        /// UpdateModelList resets it to empty.
        /// </summary>
        private string errorLoadingMessage = string.Empty;
        /// <summary>
        /// Each error holder created overwrites this field, and SetErrorLoadingString, the retry
        /// handler and FreeMemoryLeaks all act on the one stored here.
        /// </summary>
        private LoadingErrorViewHolder loadingErrorHolder;
        /// <summary>
        /// Null means no data has arrived yet and gives the blank row; an empty list gives the
        /// empty row, or the error row when a message is set.
        /// </summary>
        private List<TrackingHmpoDetailsModel> _list;

        public TrackAnItemHmpoResultAdapter(Activity activity, IRecyclerViewButtonClick iRecyclerViewButtonClick)
        {
            // activity is passed to every holder, used to read the cell margin, and cast to
            // TrackAnItemActivity for the open and delete actions.
            this.activity = activity;
            this.iRecyclerViewButtonClick = iRecyclerViewButtonClick;
        }

        /// <summary>
        /// One whenever the list is null or empty, so the error, blank or empty row can be shown.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_list == null || _list.Count == 0)
                {
                    return 1;
                }

                return _list.Count;
            }
        }

        /// <summary>
        /// The checks run in priority order and ignore position, so every row shares one type; e.g.
        /// after SetErrorLoadingString the list is empty and the message is set, giving a single
        /// error row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (!string.IsNullOrWhiteSpace(errorLoadingMessage))
            {
                return Resource.Layout.row_item_loading_error;
            }
            else if (_list == null)
            {
                return Resource.Layout.row_blank;
            }
            else if (_list.Count == 0)
            {
                return Resource.Layout.row_empty;
            }
            else
            {
                return Resource.Layout.row_track_an_item_hmpo_recently;
            }
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is itself a layout resource ID, so it is inflated as is; attachToRoot is
            // false because RecyclerView attaches the row itself.
            View view = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);

            // The parent half of the tuple is discarded in every case, so matching depends on
            // viewType alone; an unrecognised type returns null.
            switch (parent, viewType)
            {
                case (var _, Resource.Layout.row_item_loading_error):
                    loadingErrorHolder = new LoadingErrorViewHolder(view, activity);
                    // A named method rather than a lambda is subscribed so FreeMemoryLeaks can
                    // detach it later.
                    loadingErrorHolder.button_loading_error.Click += LoadingErrorHolderBtnLoadingError_Click;
                    return loadingErrorHolder;
                case (var _, Resource.Layout.row_blank):
                    return new BlankViewHolder(view);
                case (var _, Resource.Layout.row_empty):
                    // The empty row's text is fixed at creation, which is why OnBindViewHolder has
                    // no case for this layout.
                    return new EmptyViewHolder(view, activity) { tv_message = { Text = StringResource.when_you_track_an_item_ } };
                case (var _, Resource.Layout.row_track_an_item_hmpo_recently):
                    var recentlyHolder = new TrackAnItemHmpoRecentlyTrackedViewHolder(view, activity);
                    // BindingAdapterPosition is read when the click happens, not when the holder
                    // is created, so it follows rows that have moved since.
                    // A row awaiting an adapter update has no position; its tap is ignored.
                    recentlyHolder.linear_layout_hmpo_recently.Click += (c, e) =>
                    {
                        if (recentlyHolder.BindingAdapterPosition != RecyclerView.NoPosition)
                            iRecyclerViewButtonClick.ButtonClick(recentlyHolder.linear_layout_hmpo_recently.Id, recentlyHolder.BindingAdapterPosition.ToString());
                    };

                    // Custom accessibility actions on the whole row let screen readers open or
                    // delete the item without the visible buttons; each resolves the row's
                    // position only when invoked.
                    AccCommand deleteItemCommand = new AccCommand(() => DeleteItem(view));
                    ViewCompat.AddAccessibilityAction(view, "Delete item", deleteItemCommand);

                    AccCommand openItemCommand = new AccCommand(() => OpenItem(view, recentlyHolder));
                    ViewCompat.AddAccessibilityAction(view, "Open item", openItemCommand);

                    recentlyHolder.btn_acc_open.ContentDescription = StringResource.open;
                    recentlyHolder.btn_acc_delete.ContentDescription = StringResource.delete;
                    // The on-screen accessibility buttons route through the same OpenItem and
                    // DeleteItem as the actions above.
                    recentlyHolder.btn_acc_open.Click += (c, e) => OpenItem(view, recentlyHolder);

                    recentlyHolder.btn_acc_delete.Click += (c, e) => DeleteItem(view);

                    return recentlyHolder;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Detaches the retry handler from the stored error holder only; the lambdas attached to
        /// item rows are not removed here.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (loadingErrorHolder != null)
            {
                loadingErrorHolder.button_loading_error.Click -= LoadingErrorHolderBtnLoadingError_Click;
            }
        }

        /// <summary>
        /// Reads the position at invocation time and does nothing when GetAdapterPosition yields no
        /// value or the activity is not a TrackAnItemActivity.
        /// </summary>
        private void OpenItem(View view, TrackAnItemHmpoRecentlyTrackedViewHolder recentlyHolder)
        {
            int? adapterPosition = view.GetAdapterPosition();
            if (adapterPosition.HasValue)
            {
                int pos = adapterPosition.GetValueOrDefault();
                (activity as TrackAnItemActivity)?.OnItemOpen(pos);
            }
        }

        /// <summary>
        /// Same position handling as OpenItem, but hands the position to OnItemDelete.
        /// </summary>
        private void DeleteItem(View view)
        {
            int? adapterPosition = view.GetAdapterPosition();
            if (adapterPosition.HasValue)
            {
                int pos = adapterPosition.GetValueOrDefault();
                (activity as TrackAnItemActivity)?.OnItemDelete(pos);
            }
        }

        #region fill each row item per content type

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int position)
        {
            // Only the error and tracked-item rows need data here; blank rows carry none and the
            // empty row was filled when created.
            switch (viewHolder.ItemViewType)
            {
                case Resource.Layout.row_item_loading_error:
                    if (viewHolder is LoadingErrorViewHolder loadingErrorViewHolder)
                    {
                        // Writes the current message and calls ShowButtonLoadingError, undoing
                        // HideButtonLoadingError from an earlier retry when this holder is
                        // rebound.
                        loadingErrorViewHolder.text_view_loading_error.Text = errorLoadingMessage;
                        loadingErrorViewHolder?.ShowButtonLoadingError();
                    }
                    break;
                case Resource.Layout.row_track_an_item_hmpo_recently:
                    if (viewHolder is TrackAnItemHmpoRecentlyTrackedViewHolder recentlyTrackedViewHolder)
                    {
                        var model = _list[position];
                        string estimatedDelivery;
                        // The fallback applies only when both fields are empty, e.g.
                        // StatusDescription "" with LastEventDateTime "" shows the
                        // unable-to-confirm text, while an empty StatusDescription with a
                        // LastEventDateTime set still goes through ReplaceUnicodeTrademarks.
                        if (string.IsNullOrEmpty(model?.StatusDescription) && string.IsNullOrEmpty(model?.LastEventDateTime))
                        {
                            estimatedDelivery = StringResource.unable_to_confirm_the_status_of_your__item;
                        }
                        else
                        {
                            estimatedDelivery = Utilities.ReplaceUnicodeTrademarks(model.StatusDescription);
                        }

                        recentlyTrackedViewHolder.text_view_hmpo_id_or_name.Text = model.TrackingId;
                        recentlyTrackedViewHolder.text_hmpo_document_type.Text = model?.DocumentType;
                        recentlyTrackedViewHolder.text_view_hmpo_delivery_estimate.Text = estimatedDelivery;
                        // The generic logo is set on every bind so a recycled holder does not keep
                        // another row's logo while the download below runs.
                        recentlyTrackedViewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.ic_hmpo_generic_logo_label);
                        // The cell_margin dimension is cast to int and applied to the top, right
                        // and bottom edges, leaving the left edge at 0.
                        var margin = (int)ResourcesHelper.GetDimension(activity, Resource.Dimension.cell_margin);
                        var layoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        layoutParameters.SetMargins(0, margin, margin, margin);
                        recentlyTrackedViewHolder.layout_hmpo_tracking_details.LayoutParameters = layoutParameters;

                        // The task is discarded, so binding returns at once and the logo and
                        // sender name arrive later.
                        _ = GetSenderLogoAsync(recentlyTrackedViewHolder, model);
                    }

                    break;
            }
        }

        #endregion

        #region Data Handling Methods

        /// <summary>
        /// Removes only the first item whose TrackingId matches, compared with ==; nothing changes
        /// when none matches.
        /// </summary>
        public void RemoveItem(TrackingHmpoDetailsModel mailPieces)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].TrackingId == mailPieces.TrackingId)
                {
                    _list.RemoveAt(i);
                    // When the last item goes, ItemCount stays 1 but that row switches to the
                    // empty layout, so a full refresh is needed; e.g. removing the only item
                    // leaves Count 0, and NotifyItemRemoved would announce one row fewer than
                    // ItemCount reports.
                    if (_list.Count == 0)
                        base.NotifyDataSetChanged();
                    else
                        base.NotifyItemRemoved(i);
                    return;
                }
            }
        }

        public void UpdateItem(TrackingHmpoDetailsModel mailPieces)
        {
            // Matches by TrackingId; with no match oldItem is null and IndexOf returns -1, so the
            // method returns without notifying.
            TrackingHmpoDetailsModel oldItem = _list.FirstOrDefault((x) => x.TrackingId.Equals(mailPieces.TrackingId));
            int position = _list.IndexOf(oldItem);
            if (position == -1) return;
            _list[position] = mailPieces;
            base.NotifyItemChanged(position);
        }

        /// <summary>
        /// Returns null while a placeholder row is shown, so callers can tell it apart from a real
        /// item.
        /// </summary>
        public TrackingHmpoDetailsModel GetMailPiecesModelByPosition(int position)
        {
            if (_list != null && _list.Count > 0)
            {
                return _list[position];
            }

            return null;
        }

        /// <summary>
        /// The holder's text and button are made visible first in case a retry hid them; then the
        /// message and an empty list are set before NotifyDataSetChanged, so ItemCount reports 1
        /// and GetItemViewType picks the error row.
        /// </summary>
        public void SetErrorLoadingString(string errorString)
        {
            if (loadingErrorHolder?.text_view_loading_error != null)
                loadingErrorHolder.text_view_loading_error.Visibility = ViewStates.Visible;
            loadingErrorHolder?.ShowButtonLoadingError();
            errorLoadingMessage = errorString;
            _list = new List<TrackingHmpoDetailsModel>();
            NotifyDataSetChanged();
        }

        internal bool HasItems()
        {
            return _list != null && _list.Count > 0;
        }

        public void UpdateModelList(List<TrackingHmpoDetailsModel> list)
        {
            // The message is cleared before the list is swapped; otherwise GetItemViewType would
            // keep returning the error layout.
            errorLoadingMessage = string.Empty;
            _list = TrackingHelper.ReorderHmpoMailList(list);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Rotates the retry button 180 degrees over 500 ms and only when that animation ends
        /// notifies the listener and hides the button; the error text is hidden at once.
        /// </summary>
        void LoadingErrorHolderBtnLoadingError_Click(object sender, EventArgs e)
        {
            if (loadingErrorHolder?.button_loading_error != null)
            {
                loadingErrorHolder?.button_loading_error?.Animate()?.Rotation(180)?.SetDuration(500)?.WithEndAction(new Java.Lang.Runnable(() =>
                {
                    iRecyclerViewButtonClick?.ButtonClick(loadingErrorHolder.button_loading_error.Id);
                    loadingErrorHolder?.HideButtonLoadingError();
                }));
            }

            if (loadingErrorHolder?.text_view_loading_error != null)
                loadingErrorHolder.text_view_loading_error.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Helping methods

        /// <summary>
        /// Looks up sender details by tracking ID, then after the await checks by position and by
        /// reference that the holder is still bound to this exact model before touching its views;
        /// e.g. a holder recycled from row 3 to row 7 meanwhile fails because _list[7] is another
        /// object.
        /// </summary>
        private async Task GetSenderLogoAsync(TrackAnItemHmpoRecentlyTrackedViewHolder viewHolder, TrackingHmpoDetailsModel model)
        {
            var senderName = GetSenderName(model);

            if (string.IsNullOrEmpty(senderName)) return;

            var downloadedResult = await MonkeyCacheTrackAnItem.GetSenderLogoDetails(
                HttpClientHelper.Instance, senderName);

            int pos = viewHolder.BindingAdapterPosition;
            if (pos < 0 || _list == null || pos >= _list.Count || !ReferenceEquals(_list[pos], model)) return;

            // A result's SenderName replaces the tracking ID written in OnBindViewHolder, and a
            // missing SenderLogo restores the generic label; a null result leaves the row as
            // bound.
            if (downloadedResult != null)
            {
                if (downloadedResult.SenderLogo != null)
                {
                    viewHolder.image_view_sender_logo.SetImageBitmap(ConvertionHelper.ConvertByteArrayToBitmap(downloadedResult.SenderLogo, 250, 250));
                }
                else
                {
                    viewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.ic_hmpo_generic_logo_label);
                }

                viewHolder.text_view_hmpo_id_or_name.Text = downloadedResult.SenderName;
            }
        }

        /// <summary>
        /// Yields the tracking ID, or an empty string when the model or its ID is null or empty,
        /// which makes GetSenderLogoAsync skip the lookup.
        /// </summary>
        private string GetSenderName(TrackingHmpoDetailsModel model)
        {
            var senderName = string.Empty;
            if (!string.IsNullOrEmpty(model?.TrackingId))
            {
                senderName = model.TrackingId;
            }
            return senderName;
        }

        public void UpdateMailPiecesModel(TrackingHmpoDetailsModel mailPiecesParam)
        {
            NotifyDataSetChanged();
        }
        #endregion
    }
}
