/*
 * Drives the RecyclerView of a tracked item's result screen. Row 0 is a header, or a loading
 * spinner or error row in its place, and each later row is one tracking event from the MailPieces
 * model. The owning screen pushes data in through UpdateMailPiecesModel,
 * SetAndLoadProofOfDeliveryImage, DisplayDeliveryProofButton and the alias update methods, and
 * each of these triggers a rebind. OnBindViewHolder then lays out the header's status art, alias,
 * option list, badges, sender logo and proof-of-delivery thumbnail, or a single event row. User
 * actions go back through IRecyclerViewButtonClick.ButtonClick with either a
 * TrackAnItemResultOptions value or a resource id, while the alias editor runs as a small state
 * machine whose state lives in this adapter rather than in the recycled header holder.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.Helpers.Rating;
using SelveTor.Droid.Helpers.Survey;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.TrackAnItem;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.ViewTypes;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using Microsoft.Maui.Controls.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fragment = AndroidX.Fragment.App.Fragment;
using static Microsoft.Maui.ApplicationModel.MainThread;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// Besides being the list adapter, it serves as the IGenericListAdapter callback for the nested
    /// options list built in UpdateAndSetOptionsList, so taps on those rows arrive in RowClicked.
    /// </summary>
    public class TrackAnItemResultAdapter : RecyclerViewAdapterBase, IGenericListAdapter
    {
        /// <summary>
        /// Current item, read by the row count and by every bind. It starts as a
        /// default-constructed model, is replaced with sorted events by UpdateMailPiecesModel, and
        /// is set to null by FreeMemoryLeaks.
        /// </summary>
        private MailPieces _mailPieces = new MailPieces();

        /// <summary>
        /// Receiver for the user actions. The int it gets is either a TrackAnItemResultOptions
        /// value or an Android resource id, depending on which handler sends it.
        /// </summary>
        private readonly IRecyclerViewButtonClick _iRecyclerViewButtonClick;
        
        /// <summary>
        /// Header holder from the latest OnCreateViewHolder. UpdateAndSetOptionsList and
        /// FreeMemoryLeaks use it, while binding works through _holderHeaderView.
        /// </summary>
        private TrackAnItemResultHeaderViewHolder headerHolder;

        /// <summary>
        /// Alias editor state. It is kept here rather than in the holder because each change
        /// rebinds row 0, and DisplayAlias redraws the header from this value.
        /// </summary>
        private AliasNameState _aliasNameState;

        private Action greenCredsAction;

        private readonly string _errorLoadingEventsMessage = string.Empty;

        /// <summary>
        /// Shown by the error row only when the events error message is blank.
        /// </summary>
        private string _errorLoadingProofsMessage = string.Empty;

        /// <summary>
        /// Live text of the alias box, updated on every keystroke. EditingAliasComplete compares it
        /// with _aliasNameString to decide whether a request is needed.
        /// </summary>
        private string _newAliasStringText = string.Empty;

        private string _aliasErrorString = string.Empty;

        /// <summary>
        /// Last alias confirmed through UpdateAliasNameString. It is shown in the Complete state
        /// and preloaded into the box in the Editing state.
        /// </summary>
        private string _aliasNameString = string.Empty;

        /// <summary>
        /// When false, the Loading state shows the generic your-item text with no spinner instead
        /// of the pending alias.
        /// </summary>
        private bool _isAliasVisible;

        /// <summary>
        /// Cleared after the first event is auto-expanded, so later binds keep whatever open or
        /// closed state the user chose.
        /// </summary>
        private bool _isFirstTime = true;

        /// <summary>
        /// Set by DisplayDeliveryProofButton; it adds the proof-of-delivery row to the options
        /// list.
        /// </summary>
        private bool hasProofOfDelivery;

        /// <summary>
        /// Set during the header bind when the item is not delivered and the model carries a
        /// delivery-change link; it adds the change-delivery-options row.
        /// </summary>
        private bool _hasRedeliveryOptions;

        /// <summary>
        /// While true the list has just one row, the loading spinner. UpdateMailPiecesModel clears
        /// it.
        /// </summary>
        private bool _eventsIsLoading;

        private TrackAnItemResultHeaderViewHolder _holderHeaderView;

        /// <summary>
        /// Proof-of-delivery image bytes, kept so that each header bind can redraw the thumbnail.
        /// </summary>
        private byte[] _imgPoDThumbnail;

        private LoadingErrorViewHolder loadingErrorHolder;

        /// <summary>
        /// Rows of the nested options list, rebuilt from scratch by UpdateAndSetOptionsList.
        /// </summary>
        private List<GenericListAdapterModel> list;

        private Action dogAwarenessClick;

        /// <summary>
        /// Subscribes to the base class's HideKeyboardHandler. That same handler is handed to the
        /// header, spinner and event holders, so a keyboard-hide signal from any of those rows can
        /// commit an alias edit. FreeMemoryLeaks removes this subscription.
        /// </summary>
        public TrackAnItemResultAdapter(Android.App.Activity activity, IRecyclerViewButtonClick iRecyclerViewButtonClick, bool IsAliasVisible, Action greenCredsAction, Action dogAwarenessClick)
        {
            this.activity = activity;
            _iRecyclerViewButtonClick = iRecyclerViewButtonClick;
            _isAliasVisible = IsAliasVisible;
            this.greenCredsAction = greenCredsAction;
            this.dogAwarenessClick = dogAwarenessClick;

            HideKeyboardHandler += HideKeyboard_Handler;
        }

        /// <summary>
        /// The list shows one row while events are loading or an events error message is set.
        /// Otherwise it shows the header plus one row per event, so three events give four rows.
        /// </summary>
        public override int ItemCount => _eventsIsLoading || !string.IsNullOrWhiteSpace(_errorLoadingEventsMessage) ? 1 : 1 + _mailPieces.Events.Count;

        /// <summary>
        /// View types are layout resource ids, which lets OnCreateViewHolder inflate the type
        /// directly. The error check runs before the loading check, so an error wins over the
        /// spinner.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                if (!string.IsNullOrWhiteSpace(_errorLoadingEventsMessage))
                    return Resource.Layout.list_item_loading_error_with_border;

                return _eventsIsLoading
                    ? Resource.Layout.list_item_loading_spinner_with_border
                    : Resource.Layout.list_item_track_an_item_result_header;
            }

            return Resource.Layout.include_track_an_item_result_events_info;
        }

        /// <summary>
        /// Inflates the layout named by viewType and wires click handlers once per holder, since
        /// holders are recycled and rebound many times. An unknown type returns null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The view is inflated with attachToRoot false so the RecyclerView can attach it
            // itself.
            var f = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);

            switch (viewType)
            {
                case Resource.Layout.list_item_track_an_item_result_header:
                    // These handlers are attached only when the holder is created. FreeMemoryLeaks
                    // detaches the ones it can reach through headerHolder.
                    headerHolder = new TrackAnItemResultHeaderViewHolder(f, HideKeyboardHandler, activity,_isAliasVisible);
                    headerHolder.relative_layout_alias.Click += HeaderHolderRelativeLayout_Click;
                    headerHolder.edit_text_alias.EditorAction += HeaderHolderEditText_EditorAction;
                    headerHolder.edit_text_alias.FocusChange += HeaderHolderEditText_FocusChange;
                    headerHolder.iv_proof_of_delivery.Click += HeaderHolderIVProofOfDelivery_Click;
                    headerHolder.image_view_alias_error_info.Click += image_view_alias_error_info_Click;
                    headerHolder.iv_track_steps.Click += HeaderHolderImageStatus_Click;
                    headerHolder.btn_track_live.Click += HeaderHolderTrackLive_Click;
                    // The options list sits inside this scrolling list, so its own nested
                    // scrolling is turned off.
                    headerHolder.rv_options_list.NestedScrollingEnabled = false;
                    headerHolder.rv_options_list.AddItemDecoration(new DividerExceptLastItemDecorator(ResourcesHelper.GetDrawable(activity, Resource.Drawable.divider_track_option_light_grey)));
                    headerHolder.rv_options_list.SetLayoutManager(new LinearLayoutManager(activity));
                    _holderHeaderView = headerHolder;
                    return headerHolder;
               case Resource.Layout.list_item_loading_spinner_with_border:
                    return new LoadingSpinnerViewHolder(f, HideKeyboardHandler, activity);
                case Resource.Layout.list_item_loading_error_with_border:
                    loadingErrorHolder = new LoadingErrorViewHolder(f, activity);
                    loadingErrorHolder.button_loading_error.Click += LoadignErrorHolderBtnLoadingError_Click;
                    return loadingErrorHolder;
                case Resource.Layout.include_track_an_item_result_events_info:
                    var eventsHolder = new TrackAnItemResultEventsViewHolder(f, HideKeyboardHandler, activity);
                    // The handler reads the holder's current position on each click because
                    // recycled holders move between rows.
                    eventsHolder.ll_root.Click += (c, e) =>
                    {
                        var n = eventsHolder.BindingAdapterPosition;

                        // NoPosition means the row is being removed or is not laid out yet, so the
                        // click is ignored.
                        if (n != RecyclerView.NoPosition)
                        {
                            if (n > 0)
                            {
                                // Row n shows event n-1 because row 0 is the header. For example,
                                // a click on row 2 toggles Events[1], and the rebind of that row
                                // shows or hides its secondary labels.
                                _mailPieces.Events[n - 1].IsOpen = !_mailPieces.Events[n - 1].IsOpen;
                                NotifyItemChanged(n);
                            }
                        }
                    };

                    return eventsHolder;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Dispatches on the holder's view type. The header branch rebuilds the whole header from
        /// the model and the adapter's state; the events branch fills one event row.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var viewType = viewHolder.ItemViewType;

            switch (viewType)
            {
                case Resource.Layout.list_item_loading_error_with_border:
                    if (viewHolder is LoadingErrorViewHolder holder)
                    {
                        // The events message takes precedence; the proofs message is used only
                        // when the events message is blank.
                        if (!string.IsNullOrWhiteSpace(_errorLoadingEventsMessage))
                        {
                            holder.text_view_loading_error.Text = _errorLoadingEventsMessage;
                            holder?.ShowButtonLoadingError();
                        }
                        else if (!string.IsNullOrWhiteSpace(_errorLoadingProofsMessage))
                        {
                            holder.text_view_loading_error.Text = _errorLoadingProofsMessage;
                            holder?.ShowButtonLoadingError();
                        }
                    }
                    break;
                case Resource.Layout.list_item_track_an_item_result_header:
                    if (viewHolder is TrackAnItemResultHeaderViewHolder resultHeaderHolder)
                    {
                        // A rebind may hand over a different holder from the one created, so the
                        // field used by all header helpers is refreshed first.
                        _holderHeaderView = resultHeaderHolder;
                        var productName = Utilities.ReplaceUnicodeTrademarks(_mailPieces.Summary.ProductName);
                           
                        //US: Untracked or stamped products don't have last event name or code, so display the service name as untracked.
                        if (TrackingApiEventCodes.untrackedItemProductId.Any(x => x == _mailPieces?.Summary?.ProductId))
                        {
                            _holderHeaderView.ll_tracking_service.Visibility = ViewStates.Visible;
                            _holderHeaderView.ll_tracking_service.SetBackgroundResource(Resource.Drawable.shape_rectangle_light_grey_corner_radius);
                            _holderHeaderView.tv_tracking_service.Text = StringResource.untracked_service;
                            _holderHeaderView.tv_tracking_service.SetTextColor(ColorHelper.BlackHex2A2A2D);
                        }

                        // This runs after the untracked check, so for an Hmpo item the document
                        // type overwrites the untracked label text.
                        if (TrackAnItemHmpoActivity.isFromHmpo)
                        {
                            _holderHeaderView.ll_tracking_service.Visibility = ViewStates.Visible;
                            _holderHeaderView.tv_tracking_service.Text = TrackAnItemHmpoActivity.HmpoDocumentType;
                            _holderHeaderView.tv_tracking_service.SetTextColor(ColorHelper.BlackHex2A2A2D);
                        }

                        // When non-empty, the window is both stored in the shared redelivery
                        // progress model and appended to the summary line below.
                        var estimatedDeliveryWindow = TrackingHelper.GetEstimatedDeliveryWindow(_mailPieces.Summary.LastEventName, _mailPieces.EstimatedDelivery);

                        if(!string.IsNullOrWhiteSpace(estimatedDeliveryWindow))
                        {
                            RedeliveryInflightProgressModel.Instance.SetEstimatedDeliveryWindow(estimatedDeliveryWindow);
                        }

                        _holderHeaderView.text_view_status_description.Text = _mailPieces.Summary.StatusDescription;
                        _holderHeaderView.text_view_product_name.Text = productName;
                        _holderHeaderView.text_view_mail_piece_id.Text = _mailPieces.MailPieceId.ToUpper();
                        // A null summary line concatenates as empty, which leaves just the window
                        // text.
                        _holderHeaderView.text_view_status_summary.Text = _mailPieces?.Summary?.SummaryLine + estimatedDeliveryWindow;

                        // Picks the step and status images from StatusCategory. It writes through
                        // _holderHeaderView, so it must run after that field is set above.
                        GetDrawableResourceId();

                        _holderHeaderView.btn_track_live.Visibility = (_mailPieces?.DeliveryInfo?.EnableEDWMap == true) ? ViewStates.Visible : ViewStates.Gone;

                        // The badge is hidden first and shown further down only for a
                        // ready-for-delivery status, so a recycled header never keeps a stale
                        // badge.
                        _holderHeaderView.ll_dog_awareness.Visibility = ViewStates.Gone;

                        // Redelivery options are looked up only for undelivered items. The flag
                        // this sets feeds UpdateAndSetOptionsList below.
                        if (!TrackingHelper.IsEventDelivered(_mailPieces?.Summary?.LastEventCode))
                        {
                            SetRedeliveryOption(resultHeaderHolder);
                        }

                        if (!string.IsNullOrWhiteSpace(_mailPieces?.Summary?.LastEventDateTime))
                        {
                            _holderHeaderView.text_view_estimated_delivery_window.Visibility = ViewStates.Visible;
                            _holderHeaderView.text_view_estimated_delivery_window.Text = FormatJsonModel.FormatDayDateHour2(_mailPieces?.Summary?.LastEventDateTime);
                        }
                        else
                        {
                            _holderHeaderView.text_view_estimated_delivery_window.Visibility = ViewStates.Gone;
                        }
                        _holderHeaderView.image_view_clear.Click += HolderHeaderViewIVClear_CLick;
                        _holderHeaderView.edit_text_alias.TextChanged += HolderHeaderViewEditText_TextChanged;
                        
                        // Both calls depend on state set earlier in this bind: the current holder,
                        // _hasRedeliveryOptions and the last event code.
                        DisplayAlias();
                        UpdateAndSetOptionsList();

                        // Removing the handler before adding it keeps a single subscription
                        // however often the header is rebound.
                        _holderHeaderView.ll_green_credentials.Click -= HolderHeaderViewGreenCredentials_CLick;
                        _holderHeaderView.ll_green_credentials.Click += HolderHeaderViewGreenCredentials_CLick;

                        // The selector's first two children, named pressedState and defaultState
                        // here, are taken from its constant state so their corner radius can be
                        // set to half the view height after layout. This gives round ends; for
                        // example, a 48 px tall view gets a 24 px radius. A fresh drawable from
                        // that state is then set as the background.
                        if (ResourcesHelper.GetDrawable(activity, Resource.Drawable.selector_background_gradient_green)
                            is StateListDrawable drawable)
                        {
                            if (drawable.GetConstantState() is DrawableContainer.DrawableContainerState dcs)
                            {
                                var children = dcs.GetChildren();
                                if (children != null && children.Length > 1)
                                {
                                    GradientDrawable pressedState = children[0] as GradientDrawable;
                                    GradientDrawable defaultState = children[1] as GradientDrawable;

                                    _holderHeaderView.ll_green_credentials.ViewTreeObserver.GlobalLayout += (sender, args) =>
                                    {
                                        if (pressedState != null && defaultState != null)
                                        {
                                            pressedState.SetCornerRadius(_holderHeaderView.ll_green_credentials.Height / 2f);
                                            defaultState.SetCornerRadius(_holderHeaderView.ll_green_credentials.Height / 2f);
                                            _holderHeaderView.ll_green_credentials.SetBackground(dcs.NewDrawable());
                                        }
                                    };
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(_mailPieces?.Summary?.StatusDescription))
                        {
                            // The status is matched case-insensitively against this exact text.
                            // Any other status leaves the badge hidden from the reset above.
                            if (string.Equals(_mailPieces?.Summary?.StatusDescription, "Ready for Delivery", StringComparison.OrdinalIgnoreCase))
                            {
                                _holderHeaderView.ll_dog_awareness.Visibility = ViewStates.Visible;
                                _holderHeaderView.ll_dog_awareness.Click -= HolderHeaderViewDogAwareness_Click;
                                _holderHeaderView.ll_dog_awareness.Click += HolderHeaderViewDogAwareness_Click;

                                if (ResourcesHelper.GetDrawable(activity, Resource.Drawable.selector_background_gradient_purple)
                                    is StateListDrawable purple)
                                {
                                    if (purple.GetConstantState() is DrawableContainer.DrawableContainerState dcs)
                                    {
                                        var children = dcs.GetChildren();
                                        if (children != null && children.Length > 1)
                                        {
                                            GradientDrawable pressedState = children[0] as GradientDrawable;
                                            GradientDrawable defaultState = children[1] as GradientDrawable;

                                            // Same half-height corner rounding as the green
                                            // credentials view, applied to the purple selector.
                                            _holderHeaderView.ll_dog_awareness.ViewTreeObserver.GlobalLayout += (sender, args) =>
                                            {
                                                if (pressedState != null && defaultState != null)
                                                {
                                                    pressedState.SetCornerRadius(_holderHeaderView.ll_dog_awareness.Height / 2f);
                                                    defaultState.SetCornerRadius(_holderHeaderView.ll_dog_awareness.Height / 2f);
                                                    _holderHeaderView.ll_dog_awareness.SetBackground(dcs.NewDrawable());
                                                }
                                            };
                                        }
                                    }
                                }
                            }
                        }

                        // The logo is fetched without awaiting, so binding continues and the logo
                        // appears when the lookup returns. The task writes to the holder passed
                        // here, not to the field.
                        if (TrackAnItemAdapter.SendersLogosEnabled)
                        {
                            _= GetSenderLogoAsync(resultHeaderHolder, _mailPieces);
                        }
                        else 
                        {
                            _holderHeaderView.text_view_sender_name.Visibility = ViewStates.Gone;
                        }
                        
                        // Redraws the thumbnail from the stored bytes on every header bind.
                        LoadPoDThumbnail();
                    }
                    break;
                case Resource.Layout.include_track_an_item_result_events_info:
                    if (viewHolder is TrackAnItemResultEventsViewHolder eventsHolder)
                    {
                        // Row 0 is the header, so event rows start at 1.
                        if (position < 1)
                            return;

                        var eventsPosition = position - 1;
                        // For example, position 3 reads Events[2]. A null model yields null here,
                        // and the row is left as it is.
                        var events = _mailPieces?.Events[eventsPosition];

                        if (events == null)
                            return;

                        eventsHolder.iv_down_arrow.SetImageResource(Resource.Drawable.icon_arrow_down_blue);
                        eventsHolder.iv_down_arrow.SetColorFilter(ColorHelper.RedHexD40918);

                        // Sizes are given in dp and converted to pixels for this device.
                        eventsHolder.iv_down_arrow.LayoutParameters.Width = ConvertionHelper.DensityToPixels(activity, 15f);
                        eventsHolder.iv_down_arrow.LayoutParameters.Height = ConvertionHelper.DensityToPixels(activity, 15f);

                        eventsHolder.tv_event_name.Text = events.EventName;
                        eventsHolder.tv_event_date_time.Text = FormatJsonModel.FormatDayDateHour2(events.EventDateTime);

                        // The location view is hidden for blank locations and made visible
                        // again in the other branch.
                        if (string.IsNullOrWhiteSpace(events?.LocationName))
                        {
                            eventsHolder.tv_location.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            eventsHolder.tv_location.Text = events.LocationName;
                            eventsHolder.tv_location.Visibility = ViewStates.Visible;
                        }

                        // The first event gets the larger status icon and no line above it, since
                        // nothing comes before it in the timeline.
                        if (eventsPosition == 0)
                        {
                            eventsHolder.top_line.Visibility = ViewStates.Invisible;
                            eventsHolder.iv_status_image.SetImageResource(Resource.Drawable.icon_status);

                            eventsHolder.iv_status_image.LayoutParameters.Width = ConvertionHelper.DensityToPixels(activity, 20f);
                            eventsHolder.iv_status_image.LayoutParameters.Height = ConvertionHelper.DensityToPixels(activity, 20f);

                            // This runs before the IsOpen check below, so the very first bind of
                            // the first event shows it expanded.
                            if (_isFirstTime)
                            {
                                events.IsOpen = true;
                                _isFirstTime = false;
                            }
                        }
                        else
                        {
                            eventsHolder.top_line.Visibility = ViewStates.Visible;
                            eventsHolder.iv_status_image.SetImageResource(Resource.Drawable.icon_checkmark_blue);

                            eventsHolder.iv_status_image.LayoutParameters.Width = ConvertionHelper.DensityToPixels(activity, 12f);
                            eventsHolder.iv_status_image.LayoutParameters.Height = ConvertionHelper.DensityToPixels(activity, 12f);
                        }

                        // The last event has no divider and no line below it.
                        if (eventsPosition == _mailPieces.Events.Count - 1)
                        {
                            eventsHolder.divider_line.Visibility = ViewStates.Invisible;
                            eventsHolder.bottom_line.Visibility = ViewStates.Invisible;
                        }
                        else
                        {
                            eventsHolder.divider_line.Visibility = ViewStates.Visible;
                            eventsHolder.bottom_line.Visibility = ViewStates.Visible;
                        }

                        // IsOpen is toggled by the row click handler set up in OnCreateViewHolder.
                        if (events.IsOpen)
                        {
                            eventsHolder.ll_secondarylabels.Visibility = ViewStates.Visible;
                            eventsHolder.iv_down_arrow.SetImageResource(Resource.Drawable.icon_arrow_up_blue);
                        }
                        else
                        {
                            eventsHolder.ll_secondarylabels.Visibility = ViewStates.Gone;
                            eventsHolder.iv_down_arrow.SetImageResource(Resource.Drawable.icon_arrow_down_blue);
                        }

                        //Top line height needs to be adjusted after we can know the heights of the items in the cell (after they have been drawn)
                        TopLineHeightAdjustment(eventsHolder);
                    }
                    break;
            }
        }

        /// <summary>
        /// Defers the top-line sizing until after layout, because the positions and heights it
        /// needs are known only once the row has been measured.
        /// </summary>
        private static void TopLineHeightAdjustment(TrackAnItemResultEventsViewHolder eventsHolder)
        {
            // A layout listener is added on each call and removes itself after the next layout
            // pass of this item. It is a listener object, not a GlobalLayout handler: a new holder
            // is bound before it is attached, and attaching moves its listeners to the window's
            // observer, from which only the same listener object can be removed.
            eventsHolder.ItemView.ViewTreeObserver.AddOnGlobalLayoutListener(new TopLineLayoutListener(eventsHolder));
        }

        /// <summary>
        /// One-shot layout listener that makes the timeline line above an event row end at that
        /// row's status icon.
        /// </summary>
        private sealed class TopLineLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private readonly TrackAnItemResultEventsViewHolder eventsHolder;

            public TopLineLayoutListener(TrackAnItemResultEventsViewHolder eventsHolder)
            {
                this.eventsHolder = eventsHolder;
            }

            public void OnGlobalLayout()
            {
                // The listener is removed first so it runs once per bind rather than on every
                // later layout.
                eventsHolder.ItemView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                var linearLayoutTop = eventsHolder.linear_layout_right.GetY();
                var textViewTop = eventsHolder.tv_event_name.GetY();
                var halfIconStacstHeight = eventsHolder.iv_status_image.Height / 2;
                
                // The line height reaches from the row top to the icon's top edge, with the icon
                // centred on the event name. For example, a name at y 10 inside a column at y 20,
                // with name height 30 and icon height 20, gives 10 + 20 + 15 - 10 = 35 px. The
                // icon half uses integer division, so a 21 px icon counts as 10.
                var top = textViewTop + linearLayoutTop + eventsHolder.tv_event_name.Height / 2f - halfIconStacstHeight;
                
                var lp = eventsHolder.top_line.LayoutParameters;

                lp.Height = (int)top;

                eventsHolder.top_line.LayoutParameters = lp;
            }
        }

        /// <summary>
        /// Maps the lowercased StatusCategory to header images. Exact matches and substring checks
        /// are interleaved, so their order decides the result: a category containing "ready for" is
        /// caught before any later case, and one containing "left" is caught before the customs and
        /// return cases. An unmatched category, a null model or a null category hides the steps
        /// image.
        /// </summary>
        public void GetDrawableResourceId()
        {
            if (_mailPieces != null && _mailPieces.Summary?.StatusCategory !=null)
            {
                var eventcode = _mailPieces.Summary.StatusCategory.ToLower();
                switch (eventcode)
                {
                    case "delivered":
                        // Delivered and collected show the steps art plus a status image in the
                        // delivered slot.
                        LoadImageWithId(Resource.Drawable.icn_expecting_it, Resource.Drawable.track_status_delivered, true);
                        break;
                    case "collected":
                        LoadImageWithId(Resource.Drawable.icn_expecting_it, Resource.Drawable.track_status_delivered, true);
                        break;
                    default:
                        if (eventcode.Contains("ready for", StringComparison.OrdinalIgnoreCase))
                        {
                            // Only steps art is passed here; with no status id, LoadImageWithId
                            // hides the regular status image.
                            LoadImageWithId(Resource.Drawable.icn_expecting_it_new);
                            break;
                        }

                        switch (eventcode)
                        {
                            case "redelivery booked":
                                LoadImageWithId(Resource.Drawable.icn_expecting_it_new);
                                break;
                            default:
                                if (eventcode.Contains("got it", StringComparison.OrdinalIgnoreCase))
                                {
                                    LoadImageWithId(Resource.Drawable.track_status_arrived);
                                    break;
                                }
                                switch (eventcode)
                                {
                                    case "on its way":
                                        LoadImageWithId(Resource.Drawable.icon_on_its_way_colored);
                                        break;
                                    default:
                                        if (eventcode.Contains("expecting it", StringComparison.OrdinalIgnoreCase))
                                        {
                                            LoadImageWithId(Resource.Drawable.icon_expecting_it_colored);
                                            break;
                                        }
                                        if (eventcode.Contains("left", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Only a status image is passed here, so
                                            // LoadImageWithId hides the steps image.
                                            LoadImageWithId(track_status_id: 2131231310, deliveredOrCollected: false);
                                            break;
                                        }
                                        switch (eventcode)
                                        {
                                            // Customs, attempted, pending and fee cases share the
                                            // bullet image. The truck and legal groups below work
                                            // the same way, each passing only a status image.
                                            case "in customs":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_bullet, deliveredOrCollected: false);
                                                break;
                                            case "delivery attempted":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_bullet, deliveredOrCollected: false);
                                                break;
                                            case "pending":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_bullet, deliveredOrCollected: false);
                                                break;
                                            case "fee to pay":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_bullet, deliveredOrCollected: false);
                                                break;
                                            case "issue in customs":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_bullet, deliveredOrCollected: false);
                                                break;
                                            case "released from customs":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_truck, deliveredOrCollected: false);
                                                break;
                                            case "item redirected":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_truck, deliveredOrCollected: false);
                                                break;
                                            case "keepsafe":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_truck, deliveredOrCollected: false);
                                                break;
                                            case "request received":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_truck, deliveredOrCollected: false);
                                                break;
                                            case "returned to sender":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_legal, deliveredOrCollected: false);
                                                break;
                                            case "duplicate identified":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_legal, deliveredOrCollected: false);
                                                break;
                                            case "restricted or prohibited contents":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_legal, deliveredOrCollected: false);
                                                break;
                                            case "export cancelled":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_legal, deliveredOrCollected: false);
                                                break;
                                            case "forwarded to returns centre":
                                                LoadImageWithId(track_status_id: Resource.Drawable.track_status_legal, deliveredOrCollected: false);
                                                break;
                                            default:
                                                _holderHeaderView.iv_track_steps.Visibility = ViewStates.Gone;
                                                break;
                                        }

                                        break;
                                }

                                break;
                        }

                        break;
                }
            }
            else
            {
                _holderHeaderView.iv_track_steps.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sets the steps image and the status image in one call. A zero resourceId hides the steps
        /// view, and a zero track_status_id hides the regular status view. A non-zero status id
        /// goes into the delivered slot or the regular slot, and the other slot is hidden.
        /// </summary>
        private void LoadImageWithId(int resourceId = 0, int track_status_id = 0, bool deliveredOrCollected = false)
        {
            if (resourceId != 0)
            {
                var drawable = ContextCompat.GetDrawable(activity, resourceId);

                if (drawable != null)
                {
                    _holderHeaderView.iv_track_steps.SetImageDrawable(drawable);
 
                    // The layout height becomes the view's drawable intrinsic width times the
                    // height-to-width ratio. For example, a 300 x 120 drawable gives a ratio of
                    // 0.4 and a height of 300 × 0.4 = 120.
                    var ratio = (float)drawable.IntrinsicHeight / (float)drawable.IntrinsicWidth;

                    _holderHeaderView.iv_track_steps.SetScaleType(ImageView.ScaleType.FitXy);
                    var layoutParams = _holderHeaderView.iv_track_steps.LayoutParameters;
                    layoutParams.Height = (int)(_holderHeaderView.iv_track_steps.Drawable
                                                    .IntrinsicWidth * ratio);
                    _holderHeaderView.iv_track_steps.LayoutParameters = layoutParams;
                }
            }
            else
                _holderHeaderView.iv_track_steps.Visibility = ViewStates.Gone;

            if (track_status_id != 0)
            {
                if (deliveredOrCollected)
                {
                    _holderHeaderView.iv_track_status_delivered.SetImageResource(track_status_id);
                    _holderHeaderView.iv_track_status_delivered.Visibility = ViewStates.Visible;
                    _holderHeaderView.iv_track_status.Visibility = ViewStates.Gone;
                }
                else
                {
                    _holderHeaderView.iv_track_status.SetImageResource(track_status_id);
                    _holderHeaderView.iv_track_status.Visibility = ViewStates.Visible;
                    _holderHeaderView.iv_track_status_delivered.Visibility = ViewStates.Gone;
                }
            }
            else
                _holderHeaderView.iv_track_status.Visibility = ViewStates.Gone;

        }

        void HolderHeaderViewGreenCredentials_CLick(object sender, EventArgs e)
        {
            greenCredsAction?.Invoke();
        }

        /// <summary>
        /// Tracks the typed alias for EditingAliasComplete and shows the clear button only when the
        /// text is not blank.
        /// </summary>
        void HolderHeaderViewEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            _newAliasStringText = e.Text.ToString();

            if (string.IsNullOrWhiteSpace(_newAliasStringText))
                _holderHeaderView.image_view_clear.Visibility = ViewStates.Gone;
            else
                _holderHeaderView.image_view_clear.Visibility = ViewStates.Visible;
        }

        void HolderHeaderViewIVClear_CLick(object sender, EventArgs e)
        {
            // Setting the text fires TextChanged, which hides the clear button again.
            _holderHeaderView.edit_text_alias.Text = "";
        }

        void image_view_alias_error_info_Click(object sender, EventArgs e)
        {
            TooltipDialog.Show(activity, StringResource.oops, StringResource.sorry_we_are_unable_to_update_, null);
        }

        void HeaderHolderIVProofOfDelivery_Click(object sender, EventArgs e)
        {
            _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.ProofOfDelivery);
        }

        /// <summary>
        /// Only gaining focus is tracked. Anonymous users in TrackAnItemResultActivity send the
        /// hide-proof variant when there is no integration footer or the footer needs postcode
        /// verification, and the show-proof variant otherwise; other hosts send nothing. Signed-in
        /// users send the edit-alias view and its event.
        /// </summary>
        void HeaderHolderEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    if (activity is TrackAnItemResultActivity trackAnItemResultActivity)
                    {
                        if(trackAnItemResultActivity.integrationFooter == null)
                        {
                            TealiumHelper.TrackEvent(activity.Application, ((TealiumViewTypeAnonTrackAnItemResult)TealiumViewType.Anon_TrackAnItemResultHidePod).EditYourItemEvent);
                        }
                        else if (TrackingHelper.IsPostcodeVerificationRequired(trackAnItemResultActivity.integrationFooter))
                        {
                            TealiumHelper.TrackEvent(activity.Application, ((TealiumViewTypeAnonTrackAnItemResult)TealiumViewType.Anon_TrackAnItemResultHidePod).EditYourItemEvent);
                        }
                        else
                        {
                            TealiumHelper.TrackEvent(activity.Application, ((TealiumViewTypeAnonTrackAnItemResult)TealiumViewType.Anon_TrackAnItemResultShowPod).EditYourItemEvent);
                        }
                    }
                }
                else
                {
                    TealiumHelper.TrackView(activity.Application, TealiumViewType.TrackAnItem_EditAlias);
                    TealiumHelper.TrackEvent(activity.Application, TealiumViewType.TrackAnItem_EditAlias.EditEvent);
                }
            }
        }

        /// <summary>
        /// Any editor action, such as the keyboard's done key, commits the alias and closes the
        /// keyboard.
        /// </summary>
        void HeaderHolderEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            EditingAliasComplete();
            KeyboardHelper.DismissKeyboard(activity);
        }

        /// <summary>
        /// Taps are ignored while the alias is in the Error state.
        /// </summary>
        void HeaderHolderRelativeLayout_Click(object sender, EventArgs e)
        {
            if (_aliasNameState != AliasNameState.Error)
                UpdateAliasStateFromUserClick();
        }

        void HeaderHolderImageStatus_Click(object sender, EventArgs e)
        {
            _iRecyclerViewButtonClick.ButtonClick(Resource.Id.id_track_steps);
        }

        /// <summary>
        /// Sends the retry button's view id, so the receiver can tell this click apart from the
        /// other ids it receives.
        /// </summary>
        void LoadignErrorHolderBtnLoadingError_Click(object sender, EventArgs e)
        {
            _iRecyclerViewButtonClick.ButtonClick(loadingErrorHolder.button_loading_error.Id);
        }

        void HeaderHolderTrackLive_Click(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.TrackAnItem_Result.ViewLiveTrackingEvent);
            TealiumHelper.TrackView(activity?.Application, TealiumViewType.TrackAnItem_Result_LiveTracking);
            _iRecyclerViewButtonClick.ButtonClick(Resource.Id.id_view_live_tracking);
        }

        /// <summary>
        /// Rows are matched by title, so these strings must equal the ones used in
        /// UpdateAndSetOptionsList. Only some options pass the mail piece id along.
        /// </summary>
        void IGenericListAdapter.RowClicked(int position, string title)
        {
            if (title == StringResource.proof_of_delivery)
            {
                _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.ProofOfDelivery);

            }
            else if (title == StringResource.change_delivery_options)
            {
                _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.DeliveryOptions, _mailPieces.MailPieceId);
            }
            else if (title == StringResource.more_info)
            {
                _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.MoreInfo, _mailPieces.MailPieceId);
            }
            else if (title == StringResource.how_was_your_delivery)
            {
                _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.HowWasYourDelivery, _mailPieces.MailPieceId);
            }
            else if (title == StringResource.pay_fee_now)
            {
                _iRecyclerViewButtonClick.ButtonClick((int)TrackAnItemResultOptions.PayToFee);
            }
        }

        /// <summary>
        /// Runs when any holder fires HideKeyboardHandler. An alias that is being edited is
        /// committed as the keyboard goes away.
        /// </summary>
        void HideKeyboard_Handler(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(activity);
            KeyboardHiddenShouldUpdateAlias();
        }

        /// <summary>
        /// Builds rows in a fixed order: proof of delivery, pay fee, more info, change delivery
        /// options, then how was your delivery. More info is always present. For example, a
        /// delivered item with proof of delivery, no fee and no redelivery flag gives proof of
        /// delivery, more info, how was your delivery. Each call sets a new adapter.
        /// </summary>
        void UpdateAndSetOptionsList()
        {
            list = new List<GenericListAdapterModel>();

            if (hasProofOfDelivery)
            {
                list.Add(new GenericListAdapterModel
                {
                    Title = StringResource.proof_of_delivery,
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_big_blue
                });
            }

            if (TrackingHelper.IsFeeToPay(_mailPieces?.Summary?.LastEventCode))
            {
                list.Add(new GenericListAdapterModel
                {
                    Title = StringResource.pay_fee_now,
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_big_blue
                });
            }

            list.Add(new GenericListAdapterModel
            {
                Title = StringResource.more_info,
                RightIconResourceId = Resource.Drawable.icon_arrow_right_big_blue
            });

            if (_hasRedeliveryOptions)
            {
                list.Add(new GenericListAdapterModel
                {
                    Title = StringResource.change_delivery_options,
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_big_blue
                });
            }

            if (TrackingHelper.IsEventDelivered(_mailPieces?.Summary?.LastEventCode))
            {
                list.Add(new GenericListAdapterModel
                {
                    Title = StringResource.how_was_your_delivery,
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_big_blue
                });
            }

            // Does nothing until a header holder has been created.
            headerHolder?.rv_options_list?.SetAdapter(new GenericListAdapter(activity, list, this));
        }

        /// <summary>
        /// Stores the bytes so later header binds can redraw them. Pass loadImage false to store
        /// them without drawing now.
        /// </summary>
        public void SetAndLoadProofOfDeliveryImage(byte[] imgData, bool loadImage = true)
        {
            _imgPoDThumbnail = imgData;

            if (loadImage)
                LoadPoDThumbnail();
        }

        /// <summary>
        /// A PoD is crucial to the user and the attempt of displaying it, SHOULD be made.
        /// </summary>
        private void LoadPoDThumbnail()
        {
            // Null and empty arrays are skipped.
            if (_imgPoDThumbnail is {Length: not 0})
            {
                try
                {
                    // The bytes are decoded through ConvertByteArrayToBitmap with 250 and 250. The
                    // result is then painted onto a same-size bitmap through a shader, so it is
                    // drawn as a rounded rectangle with 50 px corners.
                    Bitmap bitmap = ConvertionHelper.ConvertByteArrayToBitmap(_imgPoDThumbnail, 250, 250);

                    // Without a header holder there is nowhere to draw; the next header bind calls
                    // this method again.
                    if (bitmap == null || _holderHeaderView == null)
                        return;

                    Bitmap imageRounded = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, bitmap.GetConfig());

                    if (imageRounded != null)
                    {
                        Canvas canvas = new Canvas(imageRounded);
                        Paint paint = new Paint();

                        paint.AntiAlias = true;
                        paint.SetShader(new BitmapShader(bitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
                        canvas.DrawRoundRect(new RectF(0f, 0f, bitmap.Width, bitmap.Height), 50f, 50f, paint);

                        // The view update is posted to the main thread, so this method can be
                        // reached from another thread.
                        BeginInvokeOnMainThread(() =>
                        {
                            _holderHeaderView.iv_proof_of_delivery.SetImageBitmap(imageRounded);
                            _holderHeaderView.iv_proof_of_delivery.Visibility = ViewStates.Visible;
                        });
                    }

                }
                catch (System.Exception ex)
                {
                    // Failures are reported and the image view is left as it was.
                    SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(LoadPoDThumbnail));
                }
            }
        }

        /// <summary>
        /// Looks up the logo and display name through the cache helper using the preadvice sender
        /// name; nothing changes when there is no sender name. A missing logo gets a transparent
        /// image, and a blank returned name hides the name view.
        /// </summary>
        private async Task GetSenderLogoAsync(TrackAnItemResultHeaderViewHolder viewHolder, MailPieces model)
        {
            var senderName = GetSenderName(model);

            if (string.IsNullOrEmpty(senderName))
                return;

            var senderLogoDetails = await MonkeyCacheTrackAnItem.GetSenderLogoDetails(HttpClientHelper.Instance, senderName);

            if(senderLogoDetails != null)
            {
                if (senderLogoDetails.SenderLogo != null)
                {
                    viewHolder.image_view_sender_logo.SetImageBitmap(ConvertionHelper.ConvertByteArrayToBitmap(senderLogoDetails.SenderLogo, 250, 250));
                }
                else
                {
                    viewHolder.image_view_sender_logo.SetImageResource(Resource.Drawable.icon_transparent);
                }

                viewHolder.text_view_sender_name.Text = senderLogoDetails.SenderName;
                viewHolder.text_view_sender_name.Visibility = string.IsNullOrWhiteSpace(senderLogoDetails.SenderName) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Returns an empty string when the model, its preadvice or the sender name is missing.
        /// </summary>
        private string GetSenderName(MailPieces model)
        {
            var name = string.Empty;

            if (!string.IsNullOrEmpty(model?.Preadvice?.SenderName))
            {
                name = model.Preadvice.SenderName;
            }

            return name;
        }

        /// <summary>
        /// Events are sorted by TrackingHelper before the model is stored. A null argument keeps
        /// the previous model but still ends the loading state and refreshes the whole list.
        /// </summary>
        public void UpdateMailPiecesModel(MailPieces mailPiecesParam)
        {
            _eventsIsLoading = false;

            if (mailPiecesParam != null)
            {
                mailPiecesParam.Events = TrackingHelper.SortEventsByDate(mailPiecesParam.Events);
                _mailPieces = mailPiecesParam;
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Rebuilds only the options list, not the whole header.
        /// </summary>
        public void DisplayDeliveryProofButton()
        {
            hasProofOfDelivery = true;
            UpdateAndSetOptionsList();
        }

        /// <summary>
        /// Sets the flag when the delivery-change link has a non-blank href; it does not clear the
        /// flag.
        /// </summary>
        private void SetRedeliveryOption(TrackAnItemResultHeaderViewHolder resultHeaderHolder)
        {
            if(!string.IsNullOrWhiteSpace(_mailPieces.Links.DeliveryChangeOption.Href))
            {
                _hasRedeliveryOptions = true;
            }
        }

        /// <summary>
        /// Every state change redraws row 0 on the UI thread, where DisplayAlias shows the new
        /// state. This lets callers change the state from any thread.
        /// </summary>
        void UpdateAliasNameState(AliasNameState aliasNameStateParam)
        {
            _aliasNameState = aliasNameStateParam;
            activity.RunOnUiThread(() => NotifyItemChanged(0));
        }

        /// <summary>
        /// Records the confirmed alias and shows it in the Complete state.
        /// </summary>
        public void UpdateAliasNameString(string aliasName)
        {
            _aliasNameString = aliasName;
            UpdateAliasNameState(AliasNameState.Complete);
        }

        /// <summary>
        /// Shows the given error text in the Error state. Taps on the alias row are then ignored.
        /// </summary>
        public void UpdateAliasNameError(string aliasError)
        {
            _aliasErrorString = aliasError;
            UpdateAliasNameState(AliasNameState.Error);
        }

        /// <summary>
        /// A blank box sends an empty alias and a changed box sends the new text; both put the row
        /// into Loading until a later state update. An unchanged alias returns straight to Complete
        /// with no request. For example, with "Gift" saved, typing "Gift" gives Complete, while
        /// typing "Books" sends a request for "Books".
        /// </summary>
        void EditingAliasComplete()
        {
            if (string.IsNullOrWhiteSpace(_newAliasStringText))
            {
                UpdateAliasNameState(AliasNameState.Loading);
                _iRecyclerViewButtonClick.ButtonClick(Resource.Id.id_edit_alias_name, string.Empty);
            }
            else if (!_aliasNameString.Equals(_newAliasStringText))
            {
                UpdateAliasNameState(AliasNameState.Loading);
                _iRecyclerViewButtonClick.ButtonClick(Resource.Id.id_edit_alias_name, _newAliasStringText);
            }
            else
                UpdateAliasNameState(AliasNameState.Complete);
        }

        /// <summary>
        /// Only an active edit is committed; in any other state, hiding the keyboard changes
        /// nothing.
        /// </summary>
        void KeyboardHiddenShouldUpdateAlias()
        {
            if (_aliasNameState == AliasNameState.Editing)
                EditingAliasComplete();
        }

        /// <summary>
        /// Hides every alias view first and then shows the set for the current state, so views from
        /// an earlier state never linger on a recycled header.
        /// </summary>
        void DisplayAlias()
        {
            _holderHeaderView.edit_text_alias.ClearFocus();
            _holderHeaderView.edit_text_alias.Visibility = ViewStates.Gone;
            _holderHeaderView.text_view_alias_error.Visibility = ViewStates.Gone;
            _holderHeaderView.text_view_alias.Visibility = ViewStates.Gone;
            _holderHeaderView.image_view_edit_alias.Visibility = ViewStates.Gone;
            _holderHeaderView.image_view_alias_error_info.Visibility = ViewStates.Gone;
            _holderHeaderView.image_view_clear.Visibility = ViewStates.Gone;
            _holderHeaderView.progress_bar_alias_loading.Visibility = ViewStates.Gone;

            switch (_aliasNameState)
            {
                case AliasNameState.Loading:
                    if (_isAliasVisible)
                    {
                        _holderHeaderView.text_view_alias.Text = _newAliasStringText;
                        _holderHeaderView.text_view_alias.Visibility = ViewStates.Visible;
                        _holderHeaderView.progress_bar_alias_loading.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _holderHeaderView.text_view_alias.Text = StringResource.your_item;
                        _holderHeaderView.text_view_alias.Visibility = ViewStates.Visible;
                        _holderHeaderView.progress_bar_alias_loading.Visibility = ViewStates.Gone;
                    }
                    break;
                case AliasNameState.Complete:
                    _holderHeaderView.text_view_alias.Text = _aliasNameString;
                    _holderHeaderView.text_view_alias.Visibility = ViewStates.Visible;
                    _holderHeaderView.image_view_edit_alias.Visibility = ViewStates.Visible;
                    _holderHeaderView.image_view_clear.Visibility = ViewStates.Gone;
                    if (string.IsNullOrWhiteSpace(_aliasNameString))
                    {
                        // An empty alias shows the placeholder text in the large bold style
                        // instead.
                        FontHelper.SetStyle(activity, _holderHeaderView.text_view_alias, StringResource.your_item, FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                    }
                    break;
                case AliasNameState.Editing:
                    _holderHeaderView.edit_text_alias.Text = _aliasNameString;
                    _holderHeaderView.edit_text_alias.Visibility = ViewStates.Visible;
                    // Opens the keyboard and places the cursor after the preloaded alias.
                    KeyboardHelper.Show(activity, _holderHeaderView.edit_text_alias);
                    _holderHeaderView.edit_text_alias.SetSelection(_holderHeaderView.edit_text_alias.Text.Length);
                    _holderHeaderView.image_view_edit_alias.Visibility = ViewStates.Gone;
                    _holderHeaderView.image_view_clear.Visibility = string.IsNullOrEmpty(_holderHeaderView.edit_text_alias.Text) ? ViewStates.Gone : ViewStates.Visible;
                    _holderHeaderView.image_view_clear.ContentDescription = StringResource.clear + AccessibilityResource.button;
                    break;
                case AliasNameState.Error:
                    _holderHeaderView.text_view_alias_error.Text = _aliasErrorString;
                    _holderHeaderView.text_view_alias_error.Visibility = ViewStates.Visible;
                    _holderHeaderView.image_view_alias_error_info.Visibility = ViewStates.Visible;
                    _holderHeaderView.image_view_clear.Visibility = ViewStates.Gone;
                    _holderHeaderView.image_view_alias_error_info.ContentDescription = StringResource.more_info + AccessibilityResource.button;
                    break;
            }
        }

        /// <summary>
        /// Complete moves to Editing, while Loading and Editing ignore taps.
        /// </summary>
        void UpdateAliasStateFromUserClick()
        {
            switch (_aliasNameState)
            {
                case AliasNameState.Loading:
                    break;
                case AliasNameState.Complete:
                    UpdateAliasNameState(AliasNameState.Editing);
                    break;
                case AliasNameState.Editing:
                    break;
                case AliasNameState.Error:
                    EditingAliasComplete();
                    break;
            }
        }
        /// <summary>
        /// Detaches the handlers this adapter attached and empties the model's events before
        /// dropping the model. Afterwards _mailPieces is null, and both ItemCount and the binds
        /// read it, so the list should not be refreshed through this adapter again.
        /// </summary>
        public void FreeMemoryLeaks()
        {
            if (HideKeyboardHandler != null)
            {
                HideKeyboardHandler -= HideKeyboard_Handler;
            }

            if (headerHolder != null)
            {
                headerHolder.relative_layout_alias.Click -= HeaderHolderRelativeLayout_Click;

                headerHolder.edit_text_alias.EditorAction -= HeaderHolderEditText_EditorAction;
                headerHolder.edit_text_alias.FocusChange -= HeaderHolderEditText_FocusChange;
                headerHolder.iv_proof_of_delivery.Click -= HeaderHolderIVProofOfDelivery_Click;
            }

            if (loadingErrorHolder != null)
            {
                loadingErrorHolder.button_loading_error.Click -= LoadignErrorHolderBtnLoadingError_Click;
            }

            if (_holderHeaderView != null)
            {
                _holderHeaderView.image_view_clear.Click -= HolderHeaderViewIVClear_CLick;
                _holderHeaderView.edit_text_alias.TextChanged -= HolderHeaderViewEditText_TextChanged;
                _holderHeaderView.ll_green_credentials.Click -= HolderHeaderViewGreenCredentials_CLick;
                _holderHeaderView.ll_dog_awareness.Click -= HolderHeaderViewDogAwareness_Click;
            }
            _mailPieces?.Events?.Clear();
            _mailPieces = null;
        }

        private void HolderHeaderViewDogAwareness_Click(object sender, EventArgs e)
        {
            dogAwarenessClick?.Invoke();
        }

        /// <summary>
        /// Values are sent as ints through ButtonClick, so reordering the members changes what the
        /// receiver gets: ProofOfDelivery is 0 and PayToFee is 4.
        /// </summary>
        public enum TrackAnItemResultOptions
        {
            ProofOfDelivery,
            MoreInfo,
            HowWasYourDelivery,
            DeliveryOptions,
            PayToFee
        }
    }
}
