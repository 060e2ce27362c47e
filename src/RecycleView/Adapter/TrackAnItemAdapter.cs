/*
 * Drives a RecyclerView whose position 0 is always a header holding a tracking-code input and a
 * track button. The positions after it show one row per MailPieces entry, or a single placeholder
 * row (loading error, blank or "nothing tracked") when there are no entries. GetItemViewType
 * returns a layout resource id that doubles as the view type, OnCreateViewHolder inflates that id
 * and wires click, long-click, checkbox and accessibility handlers, and OnBindViewHolder fills
 * item rows from _list with the header offset removed. A delete mode, read from the static
 * isDeleteItems flag and laid out by FixHeaderOverDeletePage, shows checkboxes and collects
 * selected MailPieceId values in deleteList, reporting the count through ITrackDelete. Host code
 * feeds state through UpdateModelList, SetErrorLoadingString, RemoveItem and UpdateItem, and
 * FreeMemoryLeaks detaches the handlers attached to the header and error holders.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.View;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.Fragments.Help;
using SelveTor.Droid.General;
using SelveTor.Droid.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using System;
using Android.Runtime;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.Res;
using SelveTor.Droid.Activities;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.SharedResources;
using Android.Views.Animations;
using Library.CameraScanner.Droid.Interface;
using Library.CameraScanner.Droid.Helper;
using Android.Graphics;
using Java.Lang;
using Exception = System.Exception;
using Action = System.Action;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// Every adapter position is one more than its _list index because of the header, so item code
    /// converts with position - HeaderRow and reports changes at index + HeaderRow.
    /// </summary>
    public class TrackAnItemAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Static, so its value is shared by every instance of this adapter; this class only reads
        /// it, in OnBindViewHolder, to choose between the delete-mode and the normal row layout.
        /// </summary>
        public static bool isDeleteItems = false;
        public static bool SendersLogosEnabled = true;

        private readonly IRecyclerViewButtonClick iRecyclerViewButtonClick;
        private readonly IRecyclerViewButtonLongClick iRecyclerViewButtonLongClick;
        /// <summary>
        /// Null means no data has arrived yet and yields the blank row; an empty list yields the
        /// "nothing tracked" row, or the error row when errorLoadingMessage is set.
        /// </summary>
        private List<MailPieces> _list;

        /// <summary>
        /// Set only when the header layout is created; most header-related methods return early
        /// while it is null, and FreeMemoryLeaks sets it back to null.
        /// </summary>
        public TrackAnItemHeaderViewHolder headerHolder;

        public bool sendFocusToFirstItem = false;
        /// <summary>
        /// A MailPieceId waiting to be pre-selected; the next delete-mode bind moves it into
        /// deleteList and then clears it.
        /// </summary>
        public string deleteSelectedMailPiece;

        /// <summary>
        /// A non-blank value makes every non-header position use the error layout, whatever _list
        /// holds; UpdateModelList clears it.
        /// </summary>
        private string errorLoadingMessage = string.Empty;
        /// <summary>
        /// Consumed once: when the header is created it replaces the restored input text and is
        /// reset to empty.
        /// </summary>
        private string tempIntentTrackingString = string.Empty;
        /// <summary>
        /// Mirrors the input text through AfterTextChanged so that a newly created header holder
        /// gets the typed text back.
        /// </summary>
        private string savedEditTextInformation = string.Empty;
        /// <summary>
        /// Set by TrackingDeleteSlideRightAnimationsCount; together with _animatedCount it limits
        /// the delete-mode slide animation to roughly the rows visible when delete mode starts.
        /// </summary>
        private int _itemCountToAnimate;
        private int _animatedCount;

        internal string receivedReferenceNumber = string.Empty;
        /// <summary>
        /// MailPieceId values checked for deletion; additions go through Contains checks, so an id
        /// is held at most once.
        /// </summary>
        public List<string> deleteList = new List<string>();

        private const int HeaderRow = 1;
        /// <summary>
        /// Request codes passed to StartActivityForResult; Android hands them back to the host
        /// activity with the scanner and OCR screen results.
        /// </summary>
        private const int BarcodeCameraResultCode = 123;
        private const int OcrResultCode = 3210;
        private LoadingErrorViewHolder loadingErrorHolder;
        /// <summary>
        /// Called with true when the header switches to the delete layout and with false when it
        /// switches back.
        /// </summary>
        private readonly Action<bool> _deletePageEnabled;
        /// <summary>
        /// Set through SetDeleteInterface; every use is null-conditional, so selection counts are
        /// simply not reported until it is set.
        /// </summary>
        private ITrackDelete _iTrackDelete;

        /// <summary>
        /// The activity goes into the base-class field used for resources, animations, dialogs and
        /// the casts to TrackAnItemActivity.
        /// </summary>
        public TrackAnItemAdapter(Activity activity, 
                                    IRecyclerViewButtonClick iRecyclerViewButtonClick,
                                    IRecyclerViewButtonLongClick iRecyclerViewButtonLongClick,
                                    Action<bool> DeletePageEnabled)
        {
            this.activity = activity;
            this.iRecyclerViewButtonClick = iRecyclerViewButtonClick;
            this.iRecyclerViewButtonLongClick = iRecyclerViewButtonLongClick;
            _deletePageEnabled = DeletePageEnabled;
        }

        /// <summary>
        /// Header plus one row per item, e.g. 3 items give 4; with no items the header is followed
        /// by exactly one placeholder row, so the count is 2.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                //we have one empty item
                if (_list == null || _list.Count == 0)
                {
                    return 2;
                }

                return _list.Count + 1;
            }
        }

        // Return the view type of the item at position for the purposes of view recycling.
        public override int GetItemViewType(int position)
        {
            // The checks run in order, so an error message wins over a null list and a null list
            // wins over an empty one; only the header and real items reach the last two outcomes.
            if (position == 0)
            {
                return Resource.Layout.header_track_an_item;
            }
            else if(!string.IsNullOrWhiteSpace(errorLoadingMessage))
            {
                return Resource.Layout.deliveries_loading_error;
            }
            else if (_list == null)
            {
                return Resource.Layout.blank_holder;
            }
            else if (_list.Count == 0)
            {
                return Resource.Layout.empty_track_an_item_holder;
            }
            return Resource.Layout.item_track_an_item;
        }

        // Creates a new view for a recyclerview item that needs to be displayed
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Here we need to inflate the correct view layout depending on the viewtype
            View itemView = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            
            // Inflating viewType directly works because GetItemViewType only ever returns layout
            // resource ids.
            switch (viewType)
            {
                // Header Holder
                case Resource.Layout.header_track_an_item:

                    // The camera callback first reports the input id to the click listener, then
                    // on Android R or later offers barcode scanning or OCR in a dialog; on older
                    // versions it starts the barcode scanner straight away.
                    headerHolder = new TrackAnItemHeaderViewHolder(itemView, 
                                                                   activity, 
                                                                   () => 
                                                                   {
                                                                       iRecyclerViewButtonClick.ButtonClick(headerHolder.TrackingNumberInput.Input.Id,null);
                                                                       if(VersionHelper.CheckSystemVersion(BuildVersionCodes.R))
                                                                       {
                                                                           CreateCameraOptionsDialog(headerHolder.TrackingNumberInput, 
                                                                                                        ScanBarCodeAction(parent?.Context), 
                                                                                                        OcrAction(parent?.Context));
                                                                       }
                                                                       else
                                                                            ScanBarCodeAction(parent?.Context)();
                                                                   });

                    // Handlers are attached once per created header holder and are detached again
                    // in FreeMemoryLeaks.
                    headerHolder.button_your_track_delivery.Click += HeaderHolderBtnTrackDdelivery_Click;
                    headerHolder.TrackingNumberInput.Input.AfterTextChanged += HeaderHolderTrackingNumber_AfterTextChanged;
                    // Restores the text kept in savedEditTextInformation; because AfterTextChanged
                    // is already attached, the same value is stored again.
                    headerHolder.TrackingNumberInput.Input.Text = savedEditTextInformation;
                    headerHolder.TrackingNumberInput.Input.EditorAction += this.HeaderHolderTrackingNumberInput_EditorAction;
                    if (!string.IsNullOrWhiteSpace(tempIntentTrackingString))
                    {
                        headerHolder.TrackingNumberInput.Input.Text = tempIntentTrackingString;
                        tempIntentTrackingString = string.Empty;
                    }
                    // The swipe hint wrapper is hidden from accessibility services; its visibility
                    // is still switched by ShowRecentlyTrackedTitle.
                    headerHolder.ll_swipe_info_wrapper.ImportantForAccessibility = ImportantForAccessibility.No;
                    ViewHelper.SetValidHideError(headerHolder?.text_input_layout_email, headerHolder?.materialTextInput);

                    return headerHolder;


                // Loading error
                case Resource.Layout.deliveries_loading_error:
                    // Each placeholder and item layout sets the header's "recently tracked"
                    // wrapper: visible for error, empty and item rows, invisible for the blank
                    // row.
                    ShowRecentlyTrackedTitle(true);
                    loadingErrorHolder = new LoadingErrorViewHolder(itemView, activity);
                    loadingErrorHolder.button_loading_error.Click += LoadingErrorHolderBtnLoadingError_Click;
                    return loadingErrorHolder;
                
                // Blank item
                case Resource.Layout.blank_holder:
                    ShowRecentlyTrackedTitle(false);
                    BlankViewHolder blankViewHolder = new BlankViewHolder(itemView);
                    return blankViewHolder;

                // Nothing has been tracked
                case Resource.Layout.empty_track_an_item_holder:
                    ShowRecentlyTrackedTitle(true);
                    EmptyViewHolder emptyViewHolder = new EmptyViewHolder(itemView, activity)
                    {
                        tv_message = { Text = StringResource.when_you_track_an_item_ }
                    };
                    return emptyViewHolder;

                // Mail Items Holder
                case Resource.Layout.item_track_an_item:
                    ShowRecentlyTrackedTitle(true);
                    var recentlyHolder = new TrackAnItemRecentlyTrackedViewHolder(itemView, activity);
                    // These handlers are attached once per created holder, not per bind, so they
                    // read BindingAdapterPosition at tap time and a recycled holder always reports
                    // its current row.
                    recentlyHolder.linear_layout_recently.Click += (c, e) => 
                    {
                        // A row awaiting an adapter update has no position; its tap is ignored.
                        if (recentlyHolder.BindingAdapterPosition == RecyclerView.NoPosition)
                            return;
                        if (!string.IsNullOrEmpty(recentlyHolder.text_event_status.Text))
                        {
                            GetTealiumTrackingEvent(recentlyHolder.text_event_status.Text);
                        }

                        // The position sent is the adapter position including the header, so the
                        // first item is reported as "1".
                        iRecyclerViewButtonClick.ButtonClick(recentlyHolder.linear_layout_recently.Id, recentlyHolder.BindingAdapterPosition.ToString());
                    };
                    recentlyHolder.linear_layout_recently.LongClick += (c, e) => 
                    {
                        if (recentlyHolder.BindingAdapterPosition == RecyclerView.NoPosition)
                            return;
                        // Switches the header into the delete layout before the long-click
                        // listener is told which row was pressed.
                        FixHeaderOverDeletePage(true);
                        iRecyclerViewButtonLongClick.ButtonLongClick(recentlyHolder.linear_layout_recently.Id, recentlyHolder.BindingAdapterPosition.ToString());
                    };
                    recentlyHolder.checkbox.Click += (c, e) =>
                    {
                        if (recentlyHolder.BindingAdapterPosition == RecyclerView.NoPosition)
                            return;
                        // Subtracting one for the header, e.g. a checkbox at adapter position 3
                        // maps to _list[2].
                        var model = _list[recentlyHolder.BindingAdapterPosition-1];

                        if (recentlyHolder.checkbox.Checked)
                        {
                            if (!deleteList.Contains(model.MailPieceId))
                                deleteList.Add(model.MailPieceId);

                        }
                        else
                        {
                            if (deleteList.Contains(model.MailPieceId))
                                deleteList.Remove(model.MailPieceId);
                        }
                        // The count is reported after every toggle so the host can update its
                        // delete controls.
                        _iTrackDelete?.OnSelectionChanged(deleteList.Count);

                    };
                    recentlyHolder.btn_acc_open.Click += (c, e) => 
                    {
                        OpenItem(itemView, recentlyHolder);
                    };
                    recentlyHolder.btn_acc_delete.Click += (c, e) => 
                    {
                        DeleteItem(itemView);
                    };
                    // These accessibility actions expose open and delete on the row view itself,
                    // using the same OpenItem and DeleteItem paths as the two buttons.
                    AccCommand accCommandD = new AccCommand(new Action(() =>
                    {
                        DeleteItem(itemView);
                    }));
                    ViewCompat.AddAccessibilityAction(itemView, "Delete item",accCommandD);

                    AccCommand accCommandO = new AccCommand(new Action(() =>
                    {
                        OpenItem(itemView, recentlyHolder);
                    }));
                    ViewCompat.AddAccessibilityAction(itemView, "Open item", accCommandO);

                    recentlyHolder.btn_acc_open.ContentDescription = StringResource.open;
                    recentlyHolder.btn_acc_delete.ContentDescription = StringResource.delete;

                    return recentlyHolder;
                // Only the five layouts returned by GetItemViewType reach the cases above.
                default:
                    return null;
            }
        }


        /// <summary>
        /// Only error and item rows are filled here; header, blank and empty rows get all their
        /// content when created.
        /// </summary>
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int position)
        {
            switch (viewHolder.ItemViewType)
            {
                case Resource.Layout.deliveries_loading_error:
                    if (viewHolder is LoadingErrorViewHolder loadingErrorViewHolder)
                    {
                        loadingErrorViewHolder.text_view_loading_error.Text = errorLoadingMessage;
                        // Shows the retry button again, since a previous retry tap hid it.
                        loadingErrorViewHolder?.ShowButtonLoadingError();
                    }
                    break;
                case Resource.Layout.item_track_an_item:
                    if (viewHolder is TrackAnItemRecentlyTrackedViewHolder TrackAnItemRecentlyTrackedViewHolder)
                    {

                        // Item rows start at adapter position 1, so position 1 binds _list[0].
                        var model = _list[position - 1];

                        // In delete mode the per-row accessibility open and delete buttons are
                        // disabled and the checkbox column replaces the arrow.
                        if (isDeleteItems){
                            TrackAnItemRecentlyTrackedViewHolder.btn_acc_open.Enabled = false;
                            TrackAnItemRecentlyTrackedViewHolder.btn_acc_delete.Enabled = false;

                            // _itemCountToAnimate is last minus first visible position, so it
                            // counts the header too. When the list is longer than that span, binds
                            // animate while _animatedCount is at most the span (span + 1 binds);
                            // otherwise while it is below the span. E.g. visible 0..5 with 10
                            // items: span 5, the first 6 binds slide; visible 0..3 with 3 items:
                            // span 3, 3 binds slide.
                            if(_itemCountToAnimate < _list.Count)
                            {
                                if(_animatedCount <= _itemCountToAnimate)
                                {
                                    _animatedCount++;
                                    Animation animation  =  AnimationUtils.LoadAnimation(activity, Resource.Animation.slide_hide);
                                    TrackAnItemRecentlyTrackedViewHolder.linear_layout_recently_results_root.StartAnimation(animation);
                                }
                            } 
                            else if (_animatedCount < _itemCountToAnimate)
                            {
                                _animatedCount++;
                                Animation animation  =  AnimationUtils.LoadAnimation(activity, Resource.Animation.slide_hide);
                                TrackAnItemRecentlyTrackedViewHolder.linear_layout_recently_results_root.StartAnimation(animation);
                            }
                            

                            TrackAnItemRecentlyTrackedViewHolder.ll_checkbox.Visibility = ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.iv_arrow.Visibility = ViewStates.Gone;
                            TrackAnItemRecentlyTrackedViewHolder.viewDividerDelete.Visibility = ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.viewDividerTrack.Visibility = ViewStates.Invisible;
                                           

                            // Adds the pre-selected long-pressed item once, then clears it so
                            // later binds do not add it again.
                            if (!string.IsNullOrEmpty(deleteSelectedMailPiece) && !deleteList.Contains(deleteSelectedMailPiece))
                            {
                                deleteList.Add(deleteSelectedMailPiece);
                                deleteSelectedMailPiece = string.Empty;
                            }

                            // The checkbox is always set from deleteList because holders are
                            // recycled and may carry another item's check state.
                            if (deleteList.Contains(model.MailPieceId))
                                TrackAnItemRecentlyTrackedViewHolder.checkbox.Checked = true;
                            else
                                TrackAnItemRecentlyTrackedViewHolder.checkbox.Checked = false;

                            // Reported on every delete-mode bind, so the host sees the count
                            // including any item just pre-selected.
                            _iTrackDelete?.OnSelectionChanged(deleteList.Count);
                        }
                        else{
                            // Normal mode undoes every delete-mode visibility change, since a
                            // recycled holder may have been bound in delete mode.
                            TrackAnItemRecentlyTrackedViewHolder.btn_acc_open.Enabled = true;
                            TrackAnItemRecentlyTrackedViewHolder.btn_acc_delete.Enabled = true;

                            TrackAnItemRecentlyTrackedViewHolder.ll_checkbox.Visibility = ViewStates.Gone;
                            TrackAnItemRecentlyTrackedViewHolder.iv_arrow.Visibility = ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.viewDividerDelete.Visibility = ViewStates.Invisible;
                            TrackAnItemRecentlyTrackedViewHolder.viewDividerTrack.Visibility = ViewStates.Visible;
                        }

                        // The fallback text is used for SQL-sourced items or when status
                        // description, last event time and status category are all empty;
                        // otherwise StatusCategory is preferred and Summary.StatusDescription is
                        // used only when the category is empty.
                        string eventStatus;
                        if (model.IsSqlItem ||
                            (string.IsNullOrEmpty(model?.Summary?.StatusDescription) &&
                                string.IsNullOrEmpty(model?.Summary?.LastEventDateTime) &&
                                string.IsNullOrEmpty(model?.StatusCategory)))
                        {
                            eventStatus = StringResource.unable_to_confirm_the_status_of_your__item;
                        }
                        else
                        {
                            eventStatus = string.IsNullOrEmpty(model.StatusCategory)
                                ? model.Summary.StatusDescription.ReplaceUnicodeTrademarks()
                               : model.StatusCategory.ReplaceUnicodeTrademarks();
                        }

                        // A blank alias falls back to the raw MailPieceId.
                        if (string.IsNullOrWhiteSpace(model.Alias))
                        {
                            TrackAnItemRecentlyTrackedViewHolder.text_view_id_or_name.Text = model.MailPieceId;
                        }
                        else
                        {
                            TrackAnItemRecentlyTrackedViewHolder.text_view_id_or_name.Text = model.Alias;
                        }

                        // Unvisited items get the "newly added" badge and a different title
                        // colour; visited items hide the badge and use the link colour.
                        if (!model.HasBeenVisited)
                        {
                            TrackAnItemRecentlyTrackedViewHolder.ll_newly_added.Visibility = Android.Views.ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.ll_newly_added.SetBackgroundResource(Resource.Drawable.track_item_newly_added);
                            TrackAnItemRecentlyTrackedViewHolder.tv_newly_added.Text = StringResource.newly_added;
                            TrackAnItemRecentlyTrackedViewHolder.tv_newly_added.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.colorPostedThumbnail));
                            TrackAnItemRecentlyTrackedViewHolder.text_view_id_or_name.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.secondary_track_an_item_button_text));
                        }
                        else
                        {
                            TrackAnItemRecentlyTrackedViewHolder.text_view_id_or_name.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.colorTextLink));
                            TrackAnItemRecentlyTrackedViewHolder.ll_newly_added.Visibility = Android.Views.ViewStates.Gone;
                        }

                        // TrackingHelper decides whether an estimate exists; when it does, its
                        // text comes from RefreshItemHistoryEDW.
                        if (TrackingHelper.IsDeliveredOrHasNoEdw(model))
                        {
                            TrackAnItemRecentlyTrackedViewHolder.text_view_delivery_estimate.Visibility = Android.Views.ViewStates.Gone;
                        }
                        else
                        {
                            TrackAnItemRecentlyTrackedViewHolder.text_view_delivery_estimate.Visibility = Android.Views.ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.text_view_delivery_estimate.Text = TrackingHelper.RefreshItemHistoryEDW(model?.EstimatedDelivery);
                        }

                        // Resets the logo and hides the sender name before the asynchronous
                        // lookup, so a recycled holder does not keep the previous item's logo
                        // while it loads.
                        TrackAnItemRecentlyTrackedViewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.active_sender_icon);
                        TrackAnItemRecentlyTrackedViewHolder.text_view_sender_name.Visibility = Android.Views.ViewStates.Gone;

                        // Margins are rebuilt on every bind: no start margin and
                        // margin_side_track_an_item on top, end and bottom.
                        var marginValue = (int)ResourcesHelper.GetDimension(activity, Resource.Dimension.margin_side_track_an_item);
                        var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        layoutParams.SetMargins(0, marginValue, marginValue, marginValue);
                        TrackAnItemRecentlyTrackedViewHolder.layout_tracking_details.LayoutParameters = layoutParams;

                        // Not awaited: the logo arrives later and is applied only if this holder
                        // is still bound to the same item.
                        this.GetSenderLogoAsync(TrackAnItemRecentlyTrackedViewHolder, model);

                        // First or second class items show the untracked-service banner and hide
                        // the event status line; other items show their product name, if any, and
                        // the status text.
                        if (TrackingHelper.IsFirstOrSecondClass(model))
                        {
                            TrackAnItemRecentlyTrackedViewHolder.ll_untracked_service.Visibility = Android.Views.ViewStates.Visible;
                            TrackAnItemRecentlyTrackedViewHolder.ll_untracked_service.SetBackgroundResource(Resource.Drawable.track_item_untracked_service);
                            TrackAnItemRecentlyTrackedViewHolder.tv_tracking_service.Visibility = Android.Views.ViewStates.Visible;
                            FontHelper.SetStyle(activity, TrackAnItemRecentlyTrackedViewHolder.tv_untracked_service, StringResource.untracked_service, Library.SelveTor.Portable.Enums.FontSizeType.Sixteen, Library.SelveTor.Portable.Enums.FontFaceType.IBM_Plex_Sans, ColorHelper.BlackHex2A2A2D);
                            FontHelper.SetStyle(activity, TrackAnItemRecentlyTrackedViewHolder.tv_tracking_service, StringResource.first_or_second_class_item, Library.SelveTor.Portable.Enums.FontSizeType.Sixteen, Library.SelveTor.Portable.Enums.FontFaceType.IBM_Plex_Sans, ColorHelper.BlackHex2A2A2D);

                            TrackAnItemRecentlyTrackedViewHolder.text_event_status.Visibility = Android.Views.ViewStates.Gone;
                        }
                        else
                        {
                            TrackAnItemRecentlyTrackedViewHolder.ll_untracked_service.Visibility = Android.Views.ViewStates.Gone;

                            string productName = model?.Summary?.ProductName;
                            if (string.IsNullOrWhiteSpace(productName))
                            {
                                TrackAnItemRecentlyTrackedViewHolder.tv_tracking_service.Visibility = Android.Views.ViewStates.Gone;
                            }
                            else
                            {
                                TrackAnItemRecentlyTrackedViewHolder.tv_tracking_service.Visibility = Android.Views.ViewStates.Visible;
                                FontHelper.SetStyle(activity, TrackAnItemRecentlyTrackedViewHolder.tv_tracking_service, productName, Library.SelveTor.Portable.Enums.FontSizeType.Sixteen, Library.SelveTor.Portable.Enums.FontFaceType.IBM_Plex_Sans, ColorHelper.BlackHex2A2A2D);
                            }

                            FontHelper.SetStyle(activity, TrackAnItemRecentlyTrackedViewHolder.text_event_status, eventStatus, Library.SelveTor.Portable.Enums.FontSizeType.Sixteen, Library.SelveTor.Portable.Enums.FontFaceType.IBM_Plex_Sans_Bold, ColorHelper.BlackHex2A2A2D);
                            TrackAnItemRecentlyTrackedViewHolder.text_event_status.Visibility = Android.Views.ViewStates.Visible;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Stores the visible-row span used by the delete-mode slide animation and resets
        /// _animatedCount, e.g. first visible 0 and last visible 7 give 7. It casts the layout
        /// manager, so the RecyclerView must use a LinearLayoutManager.
        /// </summary>
        public void TrackingDeleteSlideRightAnimationsCount(AndroidX.RecyclerView.Widget.RecyclerView recyclerView){
            if(_itemCountToAnimate > 0)
                _itemCountToAnimate = 0;
                
            LinearLayoutManager linearLayoutManager = (LinearLayoutManager)recyclerView.GetLayoutManager();
            _itemCountToAnimate = linearLayoutManager.FindLastVisibleItemPosition() - linearLayoutManager.FindFirstVisibleItemPosition();
            _animatedCount = 0;

        }

        /// <summary>
        /// Fixes the header every time a recycler item is long pressed (which triggers automatic DeletePage)
        /// </summary>
        /// <param name="isDeletedPage"></param>
        public void FixHeaderOverDeletePage(bool isDeletedPage)
        {
            // Nothing changes until the header holder exists.
            if (headerHolder == null) { return; }

            var marginValue = (int)ResourcesHelper.GetDimension(activity, Resource.Dimension.margin_side_track_an_item);
            var afterTextMarginValue = (int)ResourcesHelper.GetDimension(activity, Resource.Dimension.margin_side_track_an_item_text);
            // Delete layout: hides the tracking-code prompt, input, track button and swipe hint,
            // retitles the list heading and keeps a bottom margin on it.
            if (isDeletedPage)
            {
                headerHolder.text_view_enter_your_tracking_code.Visibility = ViewStates.Gone;
                headerHolder.ll_text_input.Visibility = ViewStates.Gone;
                headerHolder.button_your_track_delivery.Visibility = ViewStates.Gone;
                headerHolder.text_view_recently_tracked_swipe.Visibility = ViewStates.Gone;

                // text_view_recently_tracked is reached through the holder type rather than the
                // headerHolder instance.
                TrackAnItemHeaderViewHolder.text_view_recently_tracked.Text = StringResource.Select_items_to_delete;
                _deletePageEnabled?.Invoke(true);
                if (TrackAnItemHeaderViewHolder.text_view_recently_tracked.LayoutParameters is LinearLayout.LayoutParams layoutParameters)
                {
                    layoutParameters.SetMargins(marginValue, afterTextMarginValue, marginValue, marginValue);
                    TrackAnItemHeaderViewHolder.text_view_recently_tracked.LayoutParameters = layoutParameters;
                }
            }
            else
            {
                // Normal layout: restores the hidden header parts, resets both title texts and
                // drops the bottom margin of the list heading to 0.
                headerHolder.text_view_enter_your_tracking_code.Visibility = ViewStates.Visible;
                headerHolder.ll_text_input.Visibility = ViewStates.Visible;

                TrackAnItemHeaderViewHolder.text_view_track_item_title.Text = StringResource.track_an_item;
                headerHolder.button_your_track_delivery.Visibility = ViewStates.Visible;
                headerHolder.text_view_recently_tracked_swipe.Visibility = ViewStates.Visible;
                _deletePageEnabled?.Invoke(false);

                TrackAnItemHeaderViewHolder.text_view_recently_tracked.Text = StringResource.recently_tracked;
                if (TrackAnItemHeaderViewHolder.text_view_recently_tracked.LayoutParameters is LinearLayout.LayoutParams layoutParameters)
                {
                    layoutParameters.SetMargins(marginValue, afterTextMarginValue, marginValue, 0);
                    TrackAnItemHeaderViewHolder.text_view_recently_tracked.LayoutParameters = layoutParameters;
                }
            }
        }

        private void HeaderHolderTrackingNumber_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            // Keeps the latest input text so a recreated header can restore it.
            savedEditTextInformation = e.Editable.ToString();
        }

        /// <summary>
        /// The retry button spins 180 degrees over 500 ms; only when the animation ends is the
        /// click reported and the button hidden. The error text is hidden at once.
        /// </summary>
        private void LoadingErrorHolderBtnLoadingError_Click(object sender, EventArgs e)
        {
            if (loadingErrorHolder?.button_loading_error != null)
            {
                loadingErrorHolder?.button_loading_error?.Animate()
                    ?.Rotation(180)
                    ?.SetDuration(500)
                    ?.WithEndAction(new Java.Lang.Runnable(() =>
                    {
                        iRecyclerViewButtonClick?.ButtonClick(loadingErrorHolder.button_loading_error.Id);
                        loadingErrorHolder?.HideButtonLoadingError();
                    }));
            }

            if (loadingErrorHolder?.text_view_loading_error != null)
            {
                loadingErrorHolder.text_view_loading_error.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// The keyboard "done" action dismisses the keyboard and then follows the same path as the
        /// track button.
        /// </summary>
        private void HeaderHolderTrackingNumberInput_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // dissmiss keyboard
            KeyboardHelper.DismissKeyboard(activity);
            TrackAnItemClick();
        }

        private void HeaderHolderBtnTrackDdelivery_Click(object sender, EventArgs e)
        {
            this.TrackAnItemClick();
        }

        /// <summary>
        /// Detaches the handlers added in OnCreateViewHolder for the error and header holders, asks
        /// the header parts to release their own resources, and drops headerHolder so later header
        /// calls return early.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (loadingErrorHolder != null)
            {
                loadingErrorHolder.button_loading_error.Click -= LoadingErrorHolderBtnLoadingError_Click;
            }

            if (headerHolder != null)
            {
                //unsubscribe from events
                headerHolder.button_your_track_delivery.Click -= HeaderHolderBtnTrackDdelivery_Click;

                if (headerHolder.TrackingNumberInput != null)
                {
                    headerHolder.TrackingNumberInput.Input.AfterTextChanged -= HeaderHolderTrackingNumber_AfterTextChanged;
                    headerHolder.TrackingNumberInput.Input.EditorAction -= this.HeaderHolderTrackingNumberInput_EditorAction;
                    headerHolder.TrackingNumberInput.FreeMemoryLeaks();
                }
                headerHolder.button_your_track_delivery?.FreeMemoryLeeks();
                headerHolder.FreeMemoryLeaks();

                headerHolder = null;
            }
        }

        /// <summary>
        /// Sends the analytics events only when the row shows a status text. The view position
        /// comes back nullable and nothing is opened without a value; the adapter position,
        /// including the header, is passed to the activity.
        /// </summary>
        void OpenItem(View view, TrackAnItemRecentlyTrackedViewHolder recentlyHolder){
            if (!string.IsNullOrEmpty(recentlyHolder.text_event_status.Text))
            {
                GetTealiumTrackingEvent(recentlyHolder.text_event_status.Text);
            }

            var position = view.GetAdapterPosition();
            if (position.HasValue)
            {
                int index = position.GetValueOrDefault();

                (activity as TrackAnItemActivity)?.OnItemOpen(index);
            }
        }

        /// <summary>
        /// Forwards the adapter position, header included, to TrackAnItemActivity; nothing happens
        /// when the position has no value or the activity is of another type.
        /// </summary>
        void DeleteItem(View view)
        {
            var position = view.GetAdapterPosition();
            if (position.HasValue)
            {
                int index = position.GetValueOrDefault();
                (activity as TrackAnItemActivity)?.OnItemDelete(index);
            }

        }

        /// <summary>
        /// Two events per open: a general tracked-item event and one carrying the row's status
        /// description.
        /// </summary>
        public void GetTealiumTrackingEvent(string description)
        {
            TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.TrackAnItem.TrackedItemEvent);
            TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.TrackAnItem.StatusEvent(description));
        }

        // Returns the button text so we can change the text
        public string SelectAllItems(string btnString, ref string buttonText)
        {
            deleteList.Clear();

            if (btnString == StringResource.deselect_all)
            {
                buttonText = StringResource.select_all;
            }
            else
            {
                buttonText = StringResource.deselect_all;
                for (int i = 0; i < _list.Count; i++)
                {
                    deleteList.Add(_list[i].MailPieceId);
                }
            }

            NotifyDataSetChanged();
            return buttonText;
        }

        public void SetDeleteInterface(ITrackDelete iTrackDelete)
        {
            _iTrackDelete = iTrackDelete;
        }

        /// <summary>
        /// Returns empty when the item has no preadvice sender name, which makes GetSenderLogoAsync
        /// skip the lookup.
        /// </summary>
        private string GetSenderName(MailPieces model){
            var senderName = string.Empty;

            if(!string.IsNullOrEmpty(model?.Preadvice?.SenderName))
            {
                senderName = model.Preadvice.SenderName;
            }

            return senderName;
        }

        #region WebService

        /// <summary>
        /// Gets the sender logo from database and uses ConvertByteArrayToBitmap helper to convert the byte array from database
        /// into a bitmap and then assigns it to image_view_sender_logo to be shown
        /// </summary>
        /// <returns>The sender logo.</returns>
        /// <param name="model">Model.</param>
        private async Task GetSenderLogoAsync(TrackAnItemRecentlyTrackedViewHolder viewHolder, MailPieces model)
        {
            var senderName = GetSenderName(model);

            // Without a sender name the default logo set during bind stays and the name line is
            // hidden.
            if (string.IsNullOrEmpty(senderName))
            {
                viewHolder.text_view_sender_name.Text = string.Empty;
                viewHolder.text_view_sender_name.Visibility = ViewStates.Gone;
                return;
            }

            var senderLogoDetails = await MonkeyCacheTrackAnItem.GetSenderLogoDetails(HttpClientHelper.Instance, senderName);

            // After the await the holder may have been recycled for another item, so its current
            // position is converted back to a list index and must still hold the same model
            // object. E.g. a holder bound to item A at index 2 and rebound to index 7 finds a
            // different object and drops the result; an unbound holder gives -1 - 1 = -2 and is
            // dropped too.
            var boundPosition = viewHolder.BindingAdapterPosition - HeaderRow;
            if (_list == null || boundPosition < 0 || boundPosition >= _list.Count || !ReferenceEquals(_list[boundPosition], model))
            {
                return;
            }

            // A null lookup result leaves the default logo and hidden name set during bind.
            if (senderLogoDetails != null)
            {
                if (senderLogoDetails.SenderLogo != null){
                    Bitmap bitmap = null;
                    try
                    {
                        // The stored bytes are decoded at 250 by 250; a decoding exception or a
                        // null bitmap both fall back to the default sender icon.
                        bitmap = ConvertionHelper.ConvertByteArrayToBitmap(senderLogoDetails.SenderLogo, 250, 250);
                    }
                    catch (System.Exception)
                    {
                        viewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.active_sender_icon);
                    }

                    if (bitmap != null)
                    {
                        viewHolder.image_view_sender_logo.SetImageBitmap(bitmap);
                    }
                    else
                    {
                        viewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.active_sender_icon);
                    }
                }else{
                    viewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.active_sender_icon);
                }

                // The name line is shown only when the lookup returned a non-blank sender name.
                viewHolder.text_view_sender_name.Text = string.IsNullOrWhiteSpace(senderLogoDetails.SenderName) ? "" : senderLogoDetails.SenderName;
                viewHolder.text_view_sender_name.Visibility = string.IsNullOrWhiteSpace(senderLogoDetails.SenderName) ? ViewStates.Gone : ViewStates.Visible;
            }
        }


        #endregion

        private void ShowRecentlyTrackedTitle(bool show)
        {
            if (headerHolder == null) { return; }
            // Invisible rather than Gone, so the wrapper keeps its space in the header when
            // hidden.
            headerHolder.ll_swipe_info_wrapper.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
        }

        // Used when the scan barcode button is clicked to highlight the text input box
        public void SetInputErrorMode()
        {
            headerHolder?.SetTextInputErrorMode();
        }
        /// <summary>
        /// Clears any error so GetItemViewType shows items again, then keeps the same list object,
        /// so RemoveItem and UpdateItem also change the caller's list.
        /// </summary>
        public void UpdateModelList(List<MailPieces> list){
            errorLoadingMessage = string.Empty;
            _list = list;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Replacing the list with an empty one makes ItemCount 2 and, with the message set,
        /// position 1 becomes the error row. Error views that already exist are made visible at
        /// once.
        /// </summary>
        public void SetErrorLoadingString(string errorString){
            if (loadingErrorHolder?.text_view_loading_error != null)
            {
                loadingErrorHolder.text_view_loading_error.Visibility = ViewStates.Visible;
            }
            loadingErrorHolder?.ShowButtonLoadingError();
            errorLoadingMessage = errorString;

            _list = new List<MailPieces>();
            NotifyDataSetChanged();
        }

        public void UpdateEditTextTrackYourItem(string referenceNumber)
        {
            if (headerHolder == null)
                return;

            if (headerHolder.TrackingNumberInput != null)
            {
                // The null-conditional chain yields null when the input or its text is missing,
                // and the comparison is then false; otherwise any length, including 0, passes.
                if (headerHolder.TrackingNumberInput.Input?.Text?.Length >= 0)
                {
                    try
                    {
                        headerHolder.TrackingNumberInput.Input.Text = referenceNumber;
                        // Puts the caret after the newly set reference number; exceptions from
                        // setting text or selection are reported to Sentry rather than thrown.
                        headerHolder.TrackingNumberInput.Input.SetSelection(headerHolder.TrackingNumberInput.Input.Text.Length);
                    }
                    catch (Exception ex) 
                    {
                        SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(UpdateEditTextTrackYourItem));
                    }
                }
            }
        }

        public void ClearInputField(){
            headerHolder.TrackingNumberInput.Input.Text = string.Empty;
        }

        /// <summary>
        /// A non-blank referenceNumber skips validation and is tracked as given; without one, the
        /// header's validator decides, and when there is no validator the input is treated as
        /// valid. The chosen text is cleaned by TrackingHelper, written back into the input and
        /// sent with the track button id. An invalid input shows the "please enter a tracking code"
        /// error instead.
        /// </summary>
        public void TrackAnItemClick(string referenceNumber = "")
        {
            if (headerHolder?.TrackingNumberInput != null)
            {
                var input = true;
                if (string.IsNullOrWhiteSpace(referenceNumber))
                {
                    if (headerHolder?.inputValidator != null)
                    {
                        headerHolder.inputValidator.Validate();
                        input = headerHolder.inputValidator.IsValid;
                    }
                }
                else
                    input = true;

                if (input)
                {
                    // text input has reference number
                    // clear error in input text
                    ViewHelper.SetValidHideError(headerHolder?.text_input_layout_email, headerHolder?.materialTextInput);

                    var referenceNumberText = TrackingHelper.RemoveInvalidCharactersFromReferenceNumber(string.IsNullOrEmpty(referenceNumber)
                                          ? headerHolder.TrackingNumberInput.Value
                                          : referenceNumber);

                    headerHolder.TrackingNumberInput.Input.Text = referenceNumberText;

                    iRecyclerViewButtonClick.ButtonClick(headerHolder.button_your_track_delivery.Id, referenceNumberText);
                }
                else
                {
                    // no reference number in input text
                    // highlight missing text box
                    ViewHelper.SetInvalidShowError(headerHolder?.text_input_layout_email, headerHolder?.materialTextInput, StringResource.please_enter_a_tracking_code);
                }
            }
        }

        /// <summary>
        /// Gets the reference number from recycle view holder EditText
        /// </summary>
        /// <returns>The edit text reference number text.</returns>
        public string GetEditTextReferenceNumberText()
        {
            // Returns null while no header holder exists.
            return headerHolder?.TrackingNumberInput?.Value;
        }

        /// <summary>
        /// Removes the item from the recently tracked list
        /// </summary>
        /// <param name="mailPieces">Mail pieces.</param>
        public void RemoveItem(MailPieces mailPieces)
        {
            // Removes only the first match by MailPieceId and announces it at index + HeaderRow,
            // e.g. index 2 becomes position 3; an id not in the list changes nothing.
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].MailPieceId == mailPieces.MailPieceId)
                {
                    _list.RemoveAt(i);
                    NotifyItemRemoved(i + HeaderRow);
                    return;
                }
            }
        }

        public void UpdateItem(MailPieces mailPieces)
        {
            // Replaces the item with the same MailPieceId (case-sensitive match) and rebinds only
            // that row; when none matches, record is null and nothing is changed.
            var record = _list.FirstOrDefault(x => x.MailPieceId.Equals(mailPieces.MailPieceId));
            var index = _list.IndexOf(record);
            if (index != -1)
            {
                _list[index] = mailPieces;
                NotifyItemChanged(index + HeaderRow);
            }
        }

        /// <summary>
        /// Gets the mail pieces model by position.
        /// Plus one to the position for header in the list.
        /// </summary>
        /// <returns>The mail pieces model by position.</returns>
        /// <param name="position">Position.</param>
        public MailPieces GetMailPiecesModelByPosition(int position)
        {
            // Converts an adapter position to a list index, e.g. position 1 returns _list[0]; with
            // no items it returns null instead.
            if (_list != null && _list.Count > 0)
            {
                return _list[position - HeaderRow];
            }

            return null;
        }

        /// <summary>
        /// Gets the position by mailpiece i.d
        /// </summary>
        /// <returns>The position by mailpiece.</returns>
        /// <param name="mailPieceID">Mail piece I.d.</param>
        public int GetPositionByMailpiece(string mailPieceID)
        {
            // Matches MailPieceId ignoring case and returns the adapter position, header included,
            // or -1 for a blank id, no items or no match.
            if (string.IsNullOrWhiteSpace(mailPieceID) || !HasItems())
            {
                return -1;
            }

            var index = _list.FindIndex(x => x.MailPieceId.Equals(mailPieceID, StringComparison.OrdinalIgnoreCase));

            if (index == -1)
            {
                return -1;
            }

            return index + HeaderRow;
        }

        internal bool HasItems()
        {
            return _list != null && _list.Count > 0;
        }

        /// <summary>
        /// Builds a deferred action that records the OCR analytics event and opens the OCR screen
        /// with OcrResultCode; it does nothing when the context is not a TrackAnItemActivity.
        /// </summary>
        private Action OcrAction(Context context)
        {
            return () =>
            {
                if (context is TrackAnItemActivity trackAnItemActivity)
                {
                    //track action event on OCR Page
                    TealiumHelper.TrackEvent(trackAnItemActivity.Application, TealiumViewType.TrackAnItem.ReadTrackingNumberEvent);

                    trackAnItemActivity.StartActivityForResult(new Intent(context, typeof(OCRActivity)),
                                                                OcrResultCode);
                }
            };
        }

        /// <summary>
        /// Builds a deferred action that records the scan analytics event and opens the barcode
        /// scanner with BarcodeCameraResultCode and no transition animation; it does nothing when
        /// the context is not a TrackAnItemActivity.
        /// </summary>
        private Action ScanBarCodeAction(Context context)
        {
            return () =>
            {
                if (context is TrackAnItemActivity trackAnItemActivity)
                {
                    //track action event on QR Code Scanner Page
                    TealiumHelper.TrackEvent(trackAnItemActivity.Application, TealiumViewType.TrackAnItem.ScanBarcodeEvent);

                    TransitionHelper.StartActivityForResult( trackAnItemActivity,
                                                             new Intent(context, typeof(CameraBarcodeScannerActivity)),
                                                             BarcodeCameraResultCode, 
                                                             trackAnItemActivity.thisViewType,
                                                             TransitionAnimationType.None);
                }
            };
        }

        /// <summary>
        /// The dialog gets the input field and both camera actions and is only shown while an
        /// activity is set.
        /// </summary>
        private void CreateCameraOptionsDialog(OutlineEditField trackingNumberInput, Action scanBarCodeAction = null, Action ocrAction = null)
        {
            if (activity != null)
            {
                TrackAnItemCameraOptionsDialog dialog = new TrackAnItemCameraOptionsDialog(activity);
                dialog.Show(trackingNumberInput, scanBarCodeAction, ocrAction);
            }
        }
    }
}
