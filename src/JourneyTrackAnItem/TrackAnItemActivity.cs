/*
 * Runs the screen for tracking items: an input for a reference number sits above a list of
 * recently tracked items. That list merges a server summary, local rows for items that had no
 * tracking, and notifications. Loading is a two-step chain: a history request returns a JWT and
 * aliases, then a summary request made with that JWT fills trackingSummaryApiModel, which
 * UpdateList merges and passes to the adapter. While a chain runs, keepSpinnerShowing stays true
 * and new history loads return early. A delete mode, entered by long press or DeleteEvent, swaps
 * the toolbar and footer for select-all, cancel and delete buttons. Scanner, OCR and result
 * screens report back through OnActivityResult.
 */
namespace SelveTor.Droid.JourneyTrackAnItem
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using AndroidX.CardView.Widget;
    using AndroidX.Fragment.App;
    using AndroidX.RecyclerView.Widget;
    using AndroidX.SwipeRefreshLayout.Widget;
    using Google.Android.Material.ProgressIndicator;
    using Library.CameraScanner.Droid;
    using Library.CameraScanner.Droid.Interface;
    using Library.SelveTor.Portable;
    using Library.SelveTor.Portable.Enums;
    using Library.SelveTor.Portable.Interfaces;
    using Library.SelveTor.Portable.Models.Login;
    using Library.SelveTor.Portable.Models.WebService;
    using Library.SelveTor.Portable.Network.HttpClientRequest;
    using Library.SelveTor.Portable.SharedResources;
    using Library.SelveTor.Portable.Tealium;
    using Library.SelveTor.Portable.Tealium.Errors;
    using Library.SelveTor.Portable.Tealium.Models;
    using Library.SelveTor.Portable.Utils;
    using Library.SelveTor.Portable.Utils.MonkeyCache;
    using Library.SelveTor.Shared.Encryption;
    using Library.SelveTor.Shared.GreenCredentials;
    using Library.SelveTor.Shared.Helper;
    using Library.SelveTor.Shared.SqlLite;
    using Library.SelveTor.Shared.Tealium;
    using SelveTor.Droid.Activities;
    using SelveTor.Droid.Base;
    using SelveTor.Droid.Dialogs;
    using SelveTor.Droid.Enums;
    using SelveTor.Droid.HelperGeneral;
    using SelveTor.Droid.HelperUI;
    using SelveTor.Droid.Interface;
    using SelveTor.Droid.JourneyMyHistory;
    using SelveTor.Droid.Notification;
    using SelveTor.Droid.RecycleView;
    using SelveTor.Droid.RecycleView.Adapter;
    using SelveTor.Droid.RecycleView.Helper;
    using SelveTor.Droid.RecycleView.ViewHolder;
    using SelveTor.Droid.ConnectionManager;
    using SelveTor.Droid.CustomWidgets;
    using SelveTor.Droid.JourneyRedelivery;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using AndroidX.Core.Content;
    using Microsoft.Maui.ApplicationModel;
    using Debug = System.Diagnostics.Debug;
    using Library.SelveTor.Portable.Models;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// AdjustResize shrinks the window so the input stays visible above the soft keyboard, and
    /// StateHidden keeps the keyboard closed when the screen opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    internal class TrackAnItemActivity : TrackAnItemBaseActivity, IRecyclerViewButtonClick, IRecyclerViewButtonLongClick, ViewSwitcher.IViewFactory,
        INetworkAndHttpClient<TrackingHistoryApiModel>, INetworkAndHttpClient<TrackingSummaryApiModel>,
        INetworkAndHttpClient<TrackingHmpoApiModel>, INetworkAndHttpClient<AnonLoginResultModel>, INetworkAndHttpClient<TrackingHmpoErrorModel>, ITrackDelete
    {
        /// <summary>
        /// Request codes that OnActivityResult uses to tell a barcode scan result from an OCR
        /// result; TrackAnItemResultResultCode, from the base class, covers the result and Hmpo
        /// screens.
        /// </summary>
        private const int BarcodeCameraResultCode = 123;
        private const int OcrResultCode = 3210;
        private RecyclerView recycler_view_main;
        private LinearLayout ll_view_track_an_item_card;
        private TrackAnItemAdapter recyclerAdapter;
        private SwipeController swipeController;
        /// <summary>
        /// Starts as an empty model so code that reads MailPieces before the first summary arrives
        /// sees null MailPieces, not a null model. Each successful summary replaces it, and
        /// UpdateList rewrites its MailPieces with the merged list.
        /// </summary>
        private TrackingSummaryApiModel trackingSummaryApiModel = new TrackingSummaryApiModel();
        private SwipeRefreshLayout layoutSwipeRefresh;
        /// <summary>
        /// Records whether the running history load came from pull-to-refresh; the StartedNetwork
        /// callbacks then skip the loading dialog and the summary finish skips the accessibility
        /// focus change.
        /// </summary>
        private bool _fromSwipeRefresh = false;
        /// <summary>
        /// True only until the first refresh, load-more, delete-page entry or delete-page exit;
        /// while true, history asks for the small page size and results are cut to
        /// MinTrackedItemsToDisplay.
        /// </summary>
        private bool _firstLoad = true;
        private TextSwitcher switcher;
        private int multilineSwitcherHeight;
        private LinearLayout greenCredentialsRoot;
        private LastItemVisibleScrollListener scrollistener;
        private CircularProgressIndicator loadingIndicator;
        /// <summary>
        /// Local store of references that came back with no tracking available; its rows become
        /// list items that carry IsSqlItem and SqlId.
        /// </summary>
        private SqlNoTrackingAvailable sqlNoTrackingAvailable = null;
        /// <summary>
        /// Holds the SqlId of the local row being re-tracked, or -1 when none. A successful
        /// tracking result deletes that row, and a failure resets the value to -1.
        /// </summary>
        private int _removeSqlItemIfSuccessfulRequestID = -1;
        /// <summary>
        /// Reference number of the last tracking request; the failure handler uses it to store a
        /// local row and to retry, and the success handler uses it to find the stored alias.
        /// </summary>
        private string SqlReferenceNumber;
        /// <summary>
        /// Aliases taken from the history response and applied to the summary model once it
        /// arrives.
        /// </summary>
        private Dictionary<string, string> aliasDictionary = null;
        /// <summary>
        /// Set only after a summary succeeds; until then notification merges and failure-driven
        /// list refreshes are skipped, because there is no summary to merge into.
        /// </summary>
        private bool successfullyLoadedSummary = false;
        /// <summary>
        /// Busy flag for the history-then-summary chain and for server deletes.
        /// StartTrackingHistory returns early while it is true, and the history finish callback
        /// leaves the spinner up so the summary step can follow.
        /// </summary>
        private bool keepSpinnerShowing = false;
        private CustomTimer customTimer;
        private SendersLogoConnectionManager SenderLogoConnectionManager;
        private string BannerText { get; set; }
        private LinearLayout bookCollectionBanner;
        private TextviewPrimary bookCollectionBannerMessage;
        private TextviewPrimary carbonFootprintBannerMessage;
        private CardView cv_LoadMore;
        private TextviewPrimary cv_LoadMore_Text;

        public SenderLogoMappingModel SenderLogoMappingModel { get; set; } = new SenderLogoMappingModel();
        protected override int ContentViewId => Resource.Layout.activity_track_an_item;

        /// <summary>
        /// Example: on first load the API is asked for 6 items (5 + 1). If 6 come back, there are
        /// more, so only 5 are shown and load-more is offered. Later loads ask for up to 30.
        /// </summary>
        private const int MinTrackedItemsToDisplay = 5;
        private const int MinTrackedItemsForApi = MinTrackedItemsToDisplay + 1;
        private const int MaxTrackedItemForApi = 30;
        /// <summary>
        /// Set when the first page was cut to five; it makes the last-item-visible event start the
        /// idle timer and makes entering delete mode reload the full list first.
        /// </summary>
        private bool _moreTrackedItemsToLoad = false;
        public EventHandler LastTransactionVisible;

        #region --Field--
        /// <summary>
        /// Timer for the load-more card: it starts when the last list item becomes visible, and the
        /// card is shown once it fires after IdleTimeoutMs (3000 ms).
        /// </summary>
        private System.Timers.Timer _idleTimer;
        private const int IdleTimeoutMs = 3000;
        #endregion

        private string clientId;
        /// <summary>
        /// Static so it is shared by all instances; the Hmpo callbacks pass it to the next screen,
        /// and a successful Hmpo result clears it.
        /// </summary>
        public static string PanNumber { get; set; }

        /// <summary>
        /// True when the preview screen was launched on top, so the StartedNetwork callbacks skip
        /// the loading dialog.
        /// </summary>
        private bool displayPreview;

        private LinearLayout ll_toolbar;
        private LinearLayout ll_footer;
        private ButtonNoBackground btn_select_all;
        private ButtonNoBackground btn_cancel;
        private ButtonPrimary btn_delete;
        private LinearLayout ll_delete;
        private LinearLayout ll_buttons_top;

        /// <summary>
        /// Layout manager scroll state saved in OnPause and restored in OnResume so the list
        /// returns to the same position.
        /// </summary>
        private IParcelable recyclerViewState = null;
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.TrackAnItem;

        /// <summary>
        /// Set by OnSelectionChanged when every item is selected; DeleteButtonClick then asks for
        /// confirmation before deleting.
        /// </summary>
        private bool allSelected = false;
        /// <summary>
        /// Position parsed from the first click payload. The adapter uses it to find a mail piece,
        /// and it is the scroll target after a result screen returns.
        /// </summary>
        private int clickedItemPosition = 0;
        /// <summary>
        /// Id of the item long-pressed to enter delete mode; SetDeleteView preselects and scrolls
        /// to it, then clears it.
        /// </summary>
        private string longPressedTrackingId;
        /// <summary>
        /// Mirrors the adapter's delete-page state through the DeletePageEnabled callback;
        /// OnSelectionChanged updates the header only while it is true.
        /// </summary>
        private bool _isDeletePage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RenderOverlayImages();
        }

        /// <summary>
        /// Builds the screen: finds and styles views, wires the adapter, swipe and refresh handlers
        /// and the banner switcher, then starts the first history load. The client id read from the
        /// key chain goes into every request model this class builds.
        /// </summary>
        protected override void AddBody()
        {
            clientId = new KeyChainHelper().GetKeyChainValue("Tracking ClientId").Key;
            ConnectionManager = new TrackConnectionManager(this);
            _hmpoConnectionManager = new HmpoConnectionManager(this);

            loadingIndicator = FindViewById<CircularProgressIndicator>(Resource.Id.loading_indicator);
            loadingIndicator.Visibility = ViewStates.Gone;

            ll_toolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar);
            ll_footer = FindViewById<LinearLayout>(Resource.Id.ll_footer);
            ll_delete = FindViewById<LinearLayout>(Resource.Id.ll_delete);
            ll_delete.SetBackgroundColor(ColorHelper.AlmostWhiteHexFFFAFA);
            ll_buttons_top = FindViewById<LinearLayout>(Resource.Id.ll_buttons_top);
            btn_select_all = FindViewById<ButtonNoBackground>(Resource.Id.btn_select_all);
            btn_select_all.SetStyle(this, string.Empty, FontSizeType.SIZE_18, FontFaceType.REGULAR, ColorHelper.RedHexD40918);
            btn_cancel = FindViewById<ButtonNoBackground>(Resource.Id.btn_cancel);
            btn_cancel.SetStyle(this, string.Empty, FontSizeType.SIZE_18, FontFaceType.REGULAR, ColorHelper.RedHexD40918);
            btn_delete = FindViewById<ButtonPrimary>(Resource.Id.btn_delete);
            btn_delete.BackgroundTintList = ResourcesHelper.GetColorStateList(this, Resource.Color.button_gray_red);

            SenderLogoConnectionManager = new SendersLogoConnectionManager(this);
            sqlNoTrackingAvailable = new SqlNoTrackingAvailable();
            // Expired local no-tracking rows are purged before any list is built, so they never
            // merge into the summary.
            sqlNoTrackingAvailable.RemoveExpiredItems();

            recycler_view_main = FindViewById<RecyclerView>(Resource.Id.recycler_view_main);
            scrollistener = new LastItemVisibleScrollListener();
            // The listener raises LastItemVisible when the list reaches its end; that drives the
            // load-more timer.
            scrollistener.LastItemVisible += LastItemVisible;

            recycler_view_main.AddOnScrollListener(scrollistener);
            recycler_view_main.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter reports clicks and long clicks back to this activity (ButtonClick,
            // ButtonLongClick), plus delete-page changes through DeletePageEnabled.
            recyclerAdapter = new TrackAnItemAdapter(this, this, this, DeletePageEnabled);
            recycler_view_main.SetAdapter(recyclerAdapter);
            recyclerAdapter.SetDeleteInterface(this);
            recyclerAdapter.HideKeyboardHandler += RecyclerAdapterHideKeyboardHandler;
            swipeController = new SwipeController(this, recycler_view_main, true);
            // Swipe actions are delete then open; each callback gets the adapter position of the
            // swiped row.
            swipeController.InstantiateUnderlayButton(new List<SwipeActionButton>
            {
                new(StringResource.delete, 0,
                    ColorHelper.RedHexD40918, OnItemDelete),
                new(StringResource.open, 0,
                    ColorHelper.GreenHex47831E, OnItemOpen)
            });

            layoutSwipeRefresh = FindViewById<SwipeRefreshLayout>(Resource.Id.layoutSwipeRefresh);
            layoutSwipeRefresh.SetColorSchemeColors(ContextCompat.GetColor(this, Resource.Color.red_primary));
            if (layoutSwipeRefresh != null) layoutSwipeRefresh.Refresh += LayoutSwipeRefresh;

            ImageviewHelper.SetImageResource(FindViewById<ImageView>(Resource.Id.iv_greenCredentials),
                Resource.Drawable.icon_green_chevron, ColorHelper.WhiteHexFFFFFF);

            bookCollectionBanner = FindViewById<LinearLayout>(Resource.Id.bookCollectionBanner);
            bookCollectionBanner.SetBackgroundColor(ColorHelper.DarkRedHexB50F13);
            bookCollectionBannerMessage = FindViewById<TextviewPrimary>(Resource.Id.bookCollectionBannerMessage);

            carbonFootprintBannerMessage = FindViewById<TextviewPrimary>(Resource.Id.carbonFootprintBannerMessage);
            carbonFootprintBannerMessage.Visibility = ViewStates.Gone;
            carbonFootprintBannerMessage.Click += GreenCredentialsMessage_Click;

            cv_LoadMore = FindViewById<CardView>(Resource.Id.cv_LoadMore);
            // Invisible, not Gone, so the card keeps its layout space and showing it later does
            // not shift the list.
            cv_LoadMore.Visibility = ViewStates.Invisible;
            ll_view_track_an_item_card = FindViewById<LinearLayout>(Resource.Id.ll_view_track_an_item_card);
            ll_view_track_an_item_card.Click += LoadMoreItems;
            cv_LoadMore_Text = FindViewById<TextviewPrimary>(Resource.Id.cv_LoadMore_Text);
            cv_LoadMore_Text.SetStyle(this, StringResource.load_more_tracked_items, FontSizeType.SIZE_16, FontFaceType.REGULAR,
                ColorHelper.WhiteHexFFFFFF);
            var icon_load_more = FindViewById<ImageView>(Resource.Id.icon_load_more);
            icon_load_more.SetImageResource(Resource.Drawable.mail_received_purple);

            bookCollectionBanner.Visibility = ViewStates.Gone;

            greenCredentialsRoot = FindViewById<LinearLayout>(Resource.Id.greenCredentialsRoot);
            greenCredentialsRoot.SetBackgroundColor(ColorHelper.GoGreenContrastHex008A00);
            greenCredentialsRoot.Visibility = ViewStates.Gone;

            switcher = FindViewById<TextSwitcher>(Resource.Id.greenCredentialsMessage);

            // The banner text is read once here; MakeView compares it with the carbon-footprint
            // message to choose between the static message and the animated switcher.
            BannerText = GreenCredentialsHelper.GetMessage();

            // SetFactory calls MakeView right away to build the switcher's child views, so
            // BannerText and the banner views must already be set, as they are above.
            switcher.SetFactory(this);
            var anim = AnimationUtils.LoadAnimation(this, Android.Resource.Animation.FadeIn);
            var anim1 = AnimationUtils.LoadAnimation(this, Android.Resource.Animation.FadeOut);
            switcher.InAnimation = anim;
            switcher.OutAnimation = anim1;

            // Starting minimum height for the banner; CustomTimerFinishedEvent raises it to the
            // tallest height seen.
            multilineSwitcherHeight = (int)ResourcesHelper.GetDimension(this, Resource.Dimension.single_line_height);

            // Signed-in users who have not yet seen the how-it-works preview get it on top of this
            // screen; displayPreview then keeps the loading dialog from covering it.
            if (!LoginTokenHelper.IsAnonymousUser
            && OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.TrackAnItem))
            {
                displayPreview = true;
                TransitionHelper.StartActivity<TrackAnItemPreviewActivity>(this, thisViewType, TransitionAnimationType.None);
            }
            else
            {
                displayPreview = false;
            }

            // First load: _firstLoad is still true, so six items are requested.
            StartTrackingHistory(false);
        }

        /// <summary>
        /// Callback the adapter calls when it enters or leaves its delete page.
        /// </summary>
        private void DeletePageEnabled(bool isDeletePage)
        {
            _isDeletePage = isDeletePage;
        }

        /// <summary>
        /// Handles a pending app link first, then restores scroll and banner state. It
        /// re-subscribes to notifications, which OnPause unsubscribes, so only one handler is
        /// attached at a time. The footer is rebuilt after the old one's click events are released.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if (AppLinkManager.HasData())
            {
                // The link data is cleared only after the navigation or tracking it triggers has
                // finished.
                await StartActivityFromLinkAsync(AppLinkManager.ReferenceData);
                AppLinkManager.ClearData();
            }

            recycler_view_main?.GetLayoutManager().OnRestoreInstanceState(recyclerViewState);

            if (!LoginTokenHelper.IsAnonymousUser
                && GreenCredentialsManager.Instance.ShowTrackAnItemBanner)
            {
                SetDisplayGreenCredentials();
            }

            NotificationsManager.Instance.NotificationsUpdated += OnNotificationsUpdated;
            if (footer != null)
            {
                footer.UnSubscribeClickEvents();
            }
            footer = new Footer(this, FooterViewType.TrackAnItem);
        }

        /// <summary>
        /// Saves scroll state, marks notifications as visited and stops the banner timer so it does
        /// not fire while the screen is in the background; OnResume sets things up again.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            recyclerViewState = recycler_view_main.GetLayoutManager().OnSaveInstanceState();
            NotificationsManager.Instance.SetAllVisited();
            NotificationsManager.Instance.NotificationsUpdated -= OnNotificationsUpdated;
            customTimer?.StopTimer();
            customTimer?.Dispose();
            customTimer = null;
        }

        /// <summary>
        /// Releases event subscriptions, timers and references so handlers on the adapter, views
        /// and the shared notifications manager do not keep this activity alive after it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            LastTransactionVisible = null;
            ConnectionManager = null;
            _hmpoConnectionManager = null;
            if (scrollistener != null)
            {
                scrollistener.LastItemVisible -= LastItemVisible;
                scrollistener = null;
            }

            if (recyclerAdapter != null)
            {
                if (recyclerAdapter.HideKeyboardHandler != null)
                {
                    recyclerAdapter.HideKeyboardHandler -= RecyclerAdapterHideKeyboardHandler;
                }

                recyclerAdapter.FreeMemoryLeaks();
                recyclerAdapter = null;
            }

            if (ll_view_track_an_item_card != null)
            {
                ll_view_track_an_item_card.Click -= LoadMoreItems;
            }

            if (carbonFootprintBannerMessage != null)
            {
                carbonFootprintBannerMessage.Click -= GreenCredentialsMessage_Click;
                carbonFootprintBannerMessage.FreeMemoryLeaks();
            }

            if (bookCollectionBannerMessage != null)
            {
                bookCollectionBannerMessage.FreeMemoryLeaks();
            }

            if (layoutSwipeRefresh != null)
            {
                layoutSwipeRefresh.Refresh -= LayoutSwipeRefresh;
            }

            if (customTimer != null)
            {
                customTimer.OnFinish();
                customTimer.FinishedEvent -= CustomTimerFinishedEvent;
                customTimer.FreeMemoryLeaks();
                customTimer.Dispose();
            }

            if (_idleTimer != null)
            {
                _idleTimer.Stop();
                _idleTimer.Elapsed -= IdleTimer_Elapsed;
                _idleTimer.Dispose();
            }

            if (NotificationsManager.Instance != null)
            {
                NotificationsManager.Instance.NotificationsUpdated -= OnNotificationsUpdated;
            }

            SenderLogoConnectionManager = null;
            swipeController = null;
            cv_LoadMore_Text?.FreeMemoryLeaks();
            ll_view_track_an_item_card = null;
            bookCollectionBannerMessage = null;
            carbonFootprintBannerMessage = null;
            switcher = null;
        }

        /// <summary>
        /// Routes results by request code. A scan is checked and then tracked at once. An OCR read
        /// only fills the input. A result screen refreshes the returned alias and the last visited
        /// notification, then reloads history.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case BarcodeCameraResultCode:
                    // CheckBarcodeFormatIsValid returns false for the app-download code and shows
                    // the redelivery dialog itself, so nothing is tracked in that case.
                    if (resultCode == Result.Ok
                        && CheckBarcodeFormatIsValid(data.GetStringExtra("BarcodeResultString")))
                    {
                        recyclerAdapter.receivedReferenceNumber = TrackingHelper.GetReferenceNumberFromBarcode(
                            data.GetStringExtra("BarcodeResultString"));
                        // Tracking goes through the adapter's track click, which takes the same
                        // path as a manual entry.
                        recyclerAdapter.TrackAnItemClick(recyclerAdapter.receivedReferenceNumber);
                    }

                    break;
                // The recognised text is cleaned of invalid characters and put into the input
                // field; the user still has to start tracking.
                case OcrResultCode:
                    if (resultCode == Result.Ok)
                    {
                        recyclerAdapter.receivedReferenceNumber =
                            TrackingHelper.RemoveInvalidCharactersFromReferenceNumber(
                                data.GetStringExtra(OCRActivity.ResultReferenceNumber));
                        recyclerAdapter.UpdateEditTextTrackYourItem(recyclerAdapter.receivedReferenceNumber);
                    }

                    break;
                case TrackAnItemResultResultCode:
                    if (resultCode == Result.Ok)
                    {
                        // The result screen may return a changed alias as JSON. The matching
                        // summary item is updated in place and the list scrolls back to the
                        // clicked position.
                        AliasInfo aliasInfo = JsonHelper.Deserialize<AliasInfo>(data.GetStringExtra(TrackAnItemResultActivity.KeyRefreshAlias));
                        if (aliasInfo != null)
                        {
                            var mailpiece = TrackingHelper.RefreshAlias(aliasInfo.MailPieceId, aliasInfo.Alias, trackingSummaryApiModel);
                            if (mailpiece != null)
                            {
                                recyclerAdapter.UpdateItem(mailpiece);
                                recycler_view_main.GetLayoutManager().SmoothScrollToPosition(recycler_view_main, null, clickedItemPosition);
                            }
                        }
                    }
                    // Whether or not an alias came back, the last opened notification is merged
                    // into the summary so the row shows its latest state.
                    if (NotificationsManager.Instance.LastVisitedNotification != null)
                    {
                        var mailpiece = TrackingHelper.RefreshHistoryItem(NotificationsManager.Instance.LastVisitedNotification, trackingSummaryApiModel);
                        if (mailpiece != null)
                        {
                            recyclerAdapter.UpdateItem(mailpiece);
                            recycler_view_main.GetLayoutManager().SmoothScrollToPosition(recycler_view_main, null, clickedItemPosition);
                        }
                    }
                    // A full history reload follows every return from a result screen; it does
                    // nothing if a load is already running.
                    StartTrackingHistory(false);
                    break;
            }
        }

        /// <summary>
        /// In delete mode, back leaves delete mode instead of closing the screen.
        /// </summary>
        public override void OnBackClicked()
        {
            if (TrackAnItemAdapter.isDeleteItems)
            {
                SetUpDeletePage(false);
                return;
            }
            base.OnBackClicked();
        }

        /// <summary>
        /// Handles a failed single-item tracking request. A message equal to
        /// the_reference_number_you_ve_ shows the parcel dialog. A no-tracking-available error
        /// stores a local row and opens the result screen. Any other error shows a retry dialog
        /// whose text depends on connectivity.
        /// </summary>
        protected override void HandleFailedTrackingRequest(NetworkError model)
        {
            // Clears the pending row removal so a failed re-track does not delete the local row.
            _removeSqlItemIfSuccessfulRequestID = -1;
            if (model.Message == StringResource.the_reference_number_you_ve_)
            {
                ShowParcelForceDialog();
                return;
            }

            if (TealiumTrackAnItemError.Network.IsNoTrackingAvailable(model.TealiumErrorCode))
            {
                // The local row is keyed by the requested reference and the error code; it then
                // appears in the list through UpdateList.
                sqlNoTrackingAvailable?.InsertEntry(SqlReferenceNumber, model.ErrorCode);

                // The list is refreshed only once a summary exists to merge with; before that, the
                // next summary load picks up the new row.
                if (successfullyLoadedSummary)
                {
                    UpdateList();
                }

                Intent intent;
                // Both branches open the same result screen; only the non first- or second-class
                // case also passes the server message.
                if (TrackingHelper.IsFirstOrSecondClass(model))
                {
                    intent = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                    intent.PutExtra("key_tracking_number", SqlReferenceNumber);
                    TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.TrackAnItem,
                        TransitionAnimationType.None);
                }
                else
                {
                    intent = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                    intent.PutExtra("key_tracking_number", SqlReferenceNumber);
                    intent.PutExtra("key_message", model.Message);
                    TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.TrackAnItem,
                        TransitionAnimationType.None);
                }

                return;
            }

            TooltipDialog dialog;
            // The analytics page error and the dialog text differ depending on whether the device
            // is online.
            if (NetworkHelper.IsOnline(this))
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Application, TealiumViewType.TrackAnItem_Error,
                    TealiumViewType.GetPageErrorMessage(StringResource.something_went_wrong_while_retrieving_your_tracking_details,
                        "System Error"));

                dialog = new TooltipDialog(this, StringResource.oops,
                    StringResource.something_went_wrong_while_retrieving_your_tracking_details);
            }
            else
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Application, TealiumViewType.TrackAnItem_Error,
                    TealiumViewType.GetPageErrorMessage(
                        StringResource.something_went_wrong_please_check_,
                        "System Error"
                    )
                );

                dialog = new TooltipDialog(this, StringResource.oops,
                    StringResource.something_went_wrong_please_check_);
            }

            // Try again re-sends the last requested reference number, not the current input text.
            dialog.AddPositiveButton(this, StringResource.try_again, async () =>
            {
                await StartTrackingRequestAsync(SqlReferenceNumber);
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_Error.TryAgainEvent);
            });

            dialog.AddNegativeButton(this, StringResource.cancel,
                () =>
                {
                    Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_Error.CancelEvent);
                });

            try
            {
                // The dialog is shown on the main thread and only while the activity is not
                // finishing; any exception is reported to crash analytics and not rethrown.
                if (!IsFinishing)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        dialog?.Show();
                    });
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(HandleFailedTrackingRequest));
            }
        }

        /// <summary>
        /// Post-processes a successful single-item result before the base class shows it: records a
        /// notification, subscribes if the item is new, and fills the alias. If the request came
        /// from a local row, it copies that row's alias, flags the item as a local one and deletes
        /// the row.
        /// </summary>
        protected override TrackingEventsApiModel HandleSuccessTrackingResult(TrackingEventsApiModel model)
        {
            NotificationsManager.Instance.AddTrackingHistoryNotification(model.MailPieces);

            // Subscribes only when the summary has no item with this id, which includes a summary
            // that has not loaded. The false argument is the opposite of the true that the history
            // delete callback passes.
            if (trackingSummaryApiModel?.MailPieces == null ||
                !trackingSummaryApiModel.MailPieces.Any(x => x.MailPieceId == model?.MailPieces?.MailPieceId))
            {
                UpdateMailPieceSubscription(false, model.MailPieces.MailPieceId,
                    model.MailPieces.Summary.ProductName);
            }

            if (_removeSqlItemIfSuccessfulRequestID != -1)
            {
                var mailpiece = sqlNoTrackingAvailable.GetMailPiecesByReference(SqlReferenceNumber);
                if (mailpiece != null)
                {
                    model.MailPieces.Alias = mailpiece.Alias;
                    model.MailPieces.IsSqlItem = true;
                }

                sqlNoTrackingAvailable.Delete(_removeSqlItemIfSuccessfulRequestID);
                _removeSqlItemIfSuccessfulRequestID = -1;
            }
            else
            {
                // Not from a local row: the alias comes from the matching summary item, or is
                // empty if none matches.
                model.MailPieces.Alias = GetAliasFromtrackingSummaryModel(model.MailPieces.MailPieceId);
            }

            return model;
        }

        protected override void ClearTrackingNumber()
        {
            recyclerAdapter.ClearInputField();
        }

        protected override void SetInputErrorMode()
        {
            recyclerAdapter.SetInputErrorMode();
        }

        #region Recycler View

        /// <summary>
        /// Intermediary handles setting up the deletion page. Hides any parts of the UI not to be used during the 
        /// selection, and sets up the delete related buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void DeleteEvent(object sender, EventArgs e)
        {
            SetUpDeletePage(true);
        }

        protected override async Task StartTrackingValidatePanNumberAsync(string referenceNumber)
        {
            await _hmpoConnectionManager.StartHmpoValidatePanNumbertAsync(referenceNumber, false);
        }

        protected override async Task StartTrackingRequestAsync(string referenceNumber, bool protectedJourney = false)
        {
            recyclerAdapter?.UpdateEditTextTrackYourItem(referenceNumber);
            // Stored before the request so the failure and success handlers know which reference
            // they are handling.
            SqlReferenceNumber = referenceNumber;
            await ConnectionManager?.StartTrackingRequestAsync(referenceNumber, null, protectedJourney);
        }

        protected override string GetTrackingNumber()
        {
            return recyclerAdapter?.GetEditTextReferenceNumberText();
        }

        /// <summary>
        /// On finger lift, pull-to-refresh is disabled and turned back on after a 500 delay, so the
        /// end of another touch gesture does not also start a refresh.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                layoutSwipeRefresh.Enabled = false;
                DelayHelper.Delay(500, () =>
               {
                   layoutSwipeRefresh.Enabled = true;
               });
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Pull-to-refresh clears _firstLoad, so the reload asks for up to 30 items and load-more
        /// is no longer offered. The card and its timer are reset first.
        /// </summary>
        private void LayoutSwipeRefresh(object sender, EventArgs e)
        {
            layoutSwipeRefresh.Refreshing = true;
            _firstLoad = false;
            cv_LoadMore.Visibility = ViewStates.Invisible;
            DisposeLoadMoreTrackedItemsTimer();
            StartTrackingHistory(true);
            TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.RefreshRecentlyTrackedItemsEvent());
        }

        private void GreenCredentialsMessage_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            DialogFragment fragment = new TrackAnItemGreenCredentialsFragment();
            fragment.Show(transaction, "green_credentials_fragment");
        }

        /// <summary>
        /// Other listeners hear about the end of the list. When more items are waiting, the idle
        /// timer starts, and the load-more card shows if it runs out.
        /// </summary>
        private void LastItemVisible(object sender, EventArgs e)
        {
            LastTransactionVisible?.Invoke(this, new EventArgs());
            if (_moreTrackedItemsToLoad)
            {
                StartLoadMoreTrackedItemsTimer();
            }
        }

        /// <summary>
        /// Load-more reloads the whole history with the large page size, not just the missing
        /// items; clearing _firstLoad stops the result being cut to five again.
        /// </summary>
        private void LoadMoreItems(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.LoadMoreTrackedItemsEvent());
            _firstLoad = false;
            cv_LoadMore.Visibility = ViewStates.Invisible;
            DisposeLoadMoreTrackedItemsTimer();
            StartTrackingHistory(false);
        }



        #endregion

        #region BannerView
        /// <summary>
        /// Factory for the TextSwitcher's child views. It also sets banner visibility: the
        /// carbon-footprint message uses the static text view and hides the switcher. Any other
        /// message shows the switcher and banner when the green-credentials manager allows it, and
        /// styles the new TextView for the rotating text.
        /// </summary>
        public View MakeView()
        {
            TextView textView = new TextView(this);

            if (BannerText == StringResource.we_have_by_far_the_lowest_reported_carbon_footprint_)
            {
                greenCredentialsRoot.Visibility = ViewStates.Visible;
                carbonFootprintBannerMessage.Visibility = ViewStates.Visible;
                switcher.Visibility = ViewStates.Gone;

                carbonFootprintBannerMessage.SetStyle(this, BannerText,
                    FontSizeType.SIZE_14, FontFaceType.REGULAR, ColorHelper.WhiteHexFFFFFF, null, true, StringResource.lowest_reported_carbon_footprint);
            }
            else
            {
                if (GreenCredentialsManager.Instance.ShowTrackAnItemBanner)
                {
                    carbonFootprintBannerMessage.Visibility = ViewStates.Gone;
                    switcher.Visibility = ViewStates.Visible;
                    greenCredentialsRoot.Visibility = ViewStates.Visible;
                }

                textView.SetStyle(this, string.Empty, FontSizeType.SIZE_16, FontFaceType.REGULAR,
                    ColorHelper.WhiteHexFFFFFF);
            }

            textView.TextAlignment = TextAlignment.TextStart;

            return textView;
        }

        /// <summary>
        /// Starts banner rotation on the UI thread: sets the minimum height, then starts a
        /// CustomTimer created with 5000 whose finish event drives each step.
        /// </summary>
        private void CycleDisplayGreenCredentials()
        {
            RunOnUiThread(() =>
            {
                greenCredentialsRoot.SetMinimumHeight(multilineSwitcherHeight);
                customTimer = new CustomTimer(5000);
                customTimer.FinishedEvent += CustomTimerFinishedEvent;
                customTimer.StartTimer();
            });
        }

        /// <summary>
        /// Each tick raises the banner's minimum height to the tallest height seen, so switching
        /// messages does not make it shrink and jump. It then re-sets the text and restarts the
        /// timer for the next tick.
        /// </summary>
        private void CustomTimerFinishedEvent()
        {
            if (greenCredentialsRoot.Height > multilineSwitcherHeight)
            {
                multilineSwitcherHeight = greenCredentialsRoot.Height;
                greenCredentialsRoot.SetMinimumHeight(multilineSwitcherHeight);
            }
            SetDisplayGreenCredentials();
            customTimer.StartTimer();
        }

        private void SetDisplayGreenCredentials()
        {
            // SetCurrentText changes the text without the in/out animations.
            switcher.SetCurrentText(BannerText);
        }

        #endregion

        private void RecyclerAdapterHideKeyboardHandler(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
        }

        /// <summary>
        /// Deletes every id in the adapter's selection list, by the kind of each item. Local rows
        /// are deleted from storage. Items not in the server summary are soft-deleted in
        /// notifications and removed from the model. Other items are soft-deleted and collected
        /// into one comma-separated server delete. It then refreshes the list and leaves delete
        /// mode.
        /// </summary>
        private void DeleteCall()
        {
            string mailPieceIdsToDelete = string.Empty;
            if (recyclerAdapter.deleteList != null && recyclerAdapter.deleteList.Any())
            {
                foreach (var mailpieceId in recyclerAdapter.deleteList)
                {
                    // Ids with no matching summary item are skipped completely.
                    var mailPieceIndex = trackingSummaryApiModel.MailPieces?.FirstOrDefault(x => x.MailPieceId == mailpieceId);

                    if (mailPieceIndex != null)
                    {
                        if (mailPieceIndex.IsSqlItem)
                        {
                            if (sqlNoTrackingAvailable == null)
                            {
                                sqlNoTrackingAvailable = new SqlNoTrackingAvailable();
                            }

                            sqlNoTrackingAvailable.Delete(mailPieceIndex.SqlId);
                        }
                        else if (mailPieceIndex.NotInSummaryResponse)
                        {
                            // These items exist only through notifications, so a soft delete plus
                            // removal from the model is all that is needed.
                            NotificationsManager.Instance.SoftDelete(mailpieceId);
                            var itemToRemove =
                                trackingSummaryApiModel?.MailPieces?.SingleOrDefault(x =>
                                    x.MailPieceId != null && x.MailPieceId.Equals(mailPieceIndex.MailPieceId));
                            if (itemToRemove != null)
                            {
                                trackingSummaryApiModel?.MailPieces?.Remove(itemToRemove);
                            }
                        }
                        else
                        {
                            NotificationsManager.Instance.SoftDelete(mailpieceId);
                            // Server-held items are collected, for example "A,B," for two ids, and
                            // sent in one request.
                            mailPieceIdsToDelete += mailPieceIndex.MailPieceId + ",";
                        }

                        // First- and second-class items may also have a local no-tracking row
                        // under the same id, so that row is removed if present.
                        if (TrackingHelper.IsFirstOrSecondClass(mailPieceIndex))
                        {
                            if (sqlNoTrackingAvailable == null)
                            {
                                sqlNoTrackingAvailable = new SqlNoTrackingAvailable();
                            }

                            sqlNoTrackingAvailable.DeleteIfExists(mailPieceIndex.MailPieceId);
                        }
                    }
                }

                // Example: "A,B," becomes "A,B"; if only local or notification items were
                // selected, the string stays empty and no request is sent.
                mailPieceIdsToDelete = mailPieceIdsToDelete.TrimEnd(',');

                if (!string.IsNullOrWhiteSpace(mailPieceIdsToDelete))
                {
                    StartTrackingDelete(mailPieceIdsToDelete);
                }

                // The list is rebuilt at once from the updated model; server-deleted items are
                // dropped when the history reload that follows the delete response finishes.
                TrackingDeleteComplete();
                recyclerAdapter.deleteList.Clear();
                OnSelectionChanged(0);
                SetUpDeletePage(false);
            }
        }

        /// <summary>
        /// Swipe-open reuses the track button path with the item's id as payload; the id fails
        /// int.TryParse, so clickedItemPosition becomes 0.
        /// </summary>
        internal void OnItemOpen(int position)
        {
            if (recyclerAdapter != null)
            {
                var mailPiece = recyclerAdapter?.GetMailPiecesModelByPosition(position);
                if (mailPiece != null && mailPiece.Summary != null)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_ButtonSwipe.OpenEvent);
                    ButtonClick(Resource.Id.button_track, new string[] { mailPiece?.MailPieceId });
                }
            }
        }

        /// <summary>
        /// Swipe-delete for one item uses the same three-way split as DeleteCall, but local and
        /// notification-only items are also removed from the adapter at once.
        /// </summary>
        internal void OnItemDelete(int position)
        {
            var mailPiece = recyclerAdapter.GetMailPiecesModelByPosition(position);
            if (mailPiece != null)
            {
                if (mailPiece.IsSqlItem)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_ButtonSwipe.DeleteEvent);
                    sqlNoTrackingAvailable.Delete(mailPiece.SqlId);
                    recyclerAdapter.RemoveItem(mailPiece);
                }
                else if (mailPiece.NotInSummaryResponse)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_ButtonSwipe.DeleteEvent);
                    NotificationsManager.Instance.SoftDelete(mailPiece.MailPieceId);
                    recyclerAdapter.RemoveItem(mailPiece);
                    trackingSummaryApiModel.MailPieces.Remove(mailPiece);
                }
                else
                {
                    // Server-held items stay in the adapter until the delete response triggers a
                    // history reload.
                    StartTrackingDelete(mailPiece.MailPieceId);
                    NotificationsManager.Instance.SoftDelete(mailPiece.MailPieceId);
                }

                if (TrackingHelper.IsFirstOrSecondClass(mailPiece))
                {
                    sqlNoTrackingAvailable.DeleteIfExists(mailPiece.MailPieceId);
                }

                // The delete button stays enabled only while the model still has items.
                EnableDeleteButton(trackingSummaryApiModel.MailPieces.Count > 0);
            }
        }
        #region DeletePage
        /// <summary>
        /// Switches between the delete page and the regular list
        /// by setting the views, local state 
        /// and swipe controllers.  
        /// </summary>
        public void SetUpDeletePage(bool isDeletePage, string selectedMailPiece = null)
        {
            // Any switch of mode ends first-load trimming. Entering delete mode with items still
            // unloaded first reloads the full history; UpdateList sees the delete flag and calls
            // SetDeleteView once the data is there.
            _firstLoad = false;
            if (isDeletePage)
            {
                TrackAnItemAdapter.isDeleteItems = true;
                longPressedTrackingId = selectedMailPiece;
                if (_moreTrackedItemsToLoad)
                {
                    StartTrackingHistory(false);
                }
                else
                {
                    SetDeleteView();
                }
            }
            else
            {
                // Leaving delete mode resets the clicked position and long-press id and restores
                // swipe before the views switch back.
                clickedItemPosition = 0;
                TrackAnItemAdapter.isDeleteItems = false;
                swipeController.SwipeEnabled = true;
                longPressedTrackingId = null;

                TrackingDeleteViews(false);
                recyclerAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Shows or hides the delete bars against the toolbar, footer, banner and load-more card,
        /// and blocks swipe and pull-to-refresh while selecting.
        /// </summary>
        private void TrackingDeleteViews(bool isDeletePage)
        {
            if (isDeletePage)
            {
                ll_delete.Visibility = ViewStates.Visible;
                ll_buttons_top.Visibility = ViewStates.Visible;

                ll_toolbar.Visibility = ViewStates.Gone;
                ll_footer.Visibility = ViewStates.Gone;
                greenCredentialsRoot.Visibility = ViewStates.Gone;
                cv_LoadMore.Visibility = ViewStates.Gone;

                swipeController.SwipeEnabled = false;
                layoutSwipeRefresh.Enabled = false;
                recyclerAdapter.FixHeaderOverDeletePage(true);
            }
            else
            {
                ll_toolbar.Visibility = ViewStates.Visible;
                ll_footer.Visibility = ViewStates.Visible;
                greenCredentialsRoot.Visibility = ViewStates.Visible;

                ll_delete.Visibility = ViewStates.Gone;
                ll_buttons_top.Visibility = ViewStates.Gone;

                swipeController.SwipeEnabled = true;
                layoutSwipeRefresh.Enabled = true;
                // Button handlers are removed on exit; SetDeleteView removes then re-adds them so
                // repeated entries never stack duplicates.
                if (btn_select_all != null) btn_select_all.Click -= DeleteSelectAllClick;
                if (btn_cancel != null) btn_cancel.Click -= CancelDeleteClick;
                if (btn_delete != null) btn_delete.Click -= DeleteButtonClick;
                recyclerAdapter.FixHeaderOverDeletePage(false);
            }
        }

        /// <summary>
        /// Sends a server delete through the history request client; its Success callback receives
        /// DeletedReferenceNumber and reloads history. keepSpinnerShowing is set so history loads
        /// return early until that callback clears it.
        /// </summary>
        public void StartTrackingDelete(string referenceNumber)
        {
            _fromSwipeRefresh = false;
            keepSpinnerShowing = true;
            HttpClientRequestTrackingHistory request =
                new HttpClientRequestTrackingHistory(this, BaseHelper.CreateHttpHelperModel(this, clientId));
            request.StartRequestDelete(referenceNumber);
        }

        public void TrackingDeleteComplete()
        {
            UpdateList();
            recyclerAdapter.ClearInputField();
        }

        #endregion

        /// <summary>
        /// Starts the history-then-summary chain unless one is already running. A refresh gesture
        /// that arrives during a running load just stops the refresh indicator. Page size is 6 on
        /// first load and 30 afterwards.
        /// </summary>
        private void StartTrackingHistory(bool fromSwipeRefresh)
        {
            if (keepSpinnerShowing)
            {
                if (fromSwipeRefresh)
                {
                    layoutSwipeRefresh.Refreshing = false;
                }

                return;
            }

            _fromSwipeRefresh = fromSwipeRefresh;
            keepSpinnerShowing = true;
            var numberToLoad = MaxTrackedItemForApi;
            if (_firstLoad)
            {
                numberToLoad = MinTrackedItemsForApi;
            }

            HttpClientRequestTrackingHistory request =
                new HttpClientRequestTrackingHistory(this, BaseHelper.CreateHttpHelperModel(this, clientId));
            request.StartRequestHistory(numberToLoad);
        }

        /// <summary>
        /// Second step of the chain, called with the JWT from the history response.
        /// </summary>
        private void StartTrackingSummary(string jwt)
        {
            keepSpinnerShowing = true;
            HttpClientRequestTrackingSummary request =
                new HttpClientRequestTrackingSummary(this, BaseHelper.CreateHttpHelperModel(this, clientId));
            request.StartRequestSummary(jwt);
        }

        /// <summary>
        /// Hides the base method to record which local row, if any, should be deleted on success.
        /// It requests the protected journey only when the edge-server setting is on and the user
        /// is anonymous.
        /// </summary>
        private new async Task TrackAnItemAsync(string referenceNumber, int removeSqlItemIfSuccessfulRequestID = -1)
        {
            _removeSqlItemIfSuccessfulRequestID = removeSqlItemIfSuccessfulRequestID;
            await base.TrackAnItemAsync(referenceNumber, CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser);
        }

        /// <summary>
        /// Rebuilds the list from local rows and the summary; it does nothing if either is missing.
        /// Local rows that now match a summary item are dropped, and the summary is filtered. Local
        /// rows go first, then the list is cut to five on first load, or handed to the delete view.
        /// </summary>
        private void UpdateList()
        {
            var sqlitems = sqlNoTrackingAvailable?.GetMailPiecesList();
            var datafromsummary = trackingSummaryApiModel?.MailPieces;
            if (sqlitems == null || datafromsummary == null)
            {
                return;
            }

            // Walks the local rows backwards so RemoveAt does not shift the indexes still to be
            // visited.
            for (var index = sqlitems.Count - 1; index >= 0; index--)
            {
                var sqlItem = sqlitems[index];

                foreach (var summaryItem in datafromsummary)
                {
                    // A local row whose item now has status "200" in the summary has real
                    // tracking, so the stored row is deleted.
                    if (summaryItem.Status == "200" && sqlItem.MailPieceId == summaryItem.MailPieceId)
                    {
                        sqlNoTrackingAvailable.Delete(sqlItem.SqlId);
                        sqlitems.RemoveAt(index);
                    }
                    else if (TrackingHelper.IsFirstOrSecondClass(summaryItem) && sqlItem.MailPieceId == summaryItem.MailPieceId)
                    {
                        // For first- and second-class matches, the summary item keeps the local
                        // alias unless it is blank or the default your_item text. The local copy
                        // is dropped from the list, not from storage.
                        if (!string.IsNullOrWhiteSpace(sqlItem.Alias) && sqlItem.Alias != StringResource.your_item)
                        {
                            summaryItem.Alias = sqlItem.Alias;
                        }
                        sqlitems.RemoveAt(index);
                    }
                }
            }

            // Only summary items with status "200" (case-insensitive) or of first or second class
            // are kept.
            datafromsummary = datafromsummary?.Where(
                x => string.Equals(x?.Status, "200", StringComparison.OrdinalIgnoreCase)
                || TrackingHelper.IsFirstOrSecondClass(x))
                .ToList();

            cv_LoadMore.Visibility = ViewStates.Invisible;
            DisposeLoadMoreTrackedItemsTimer();

            // Example: 2 local rows plus 5 kept summary items give a merged list of 7, with the
            // local rows first.
            trackingSummaryApiModel.MailPieces = sqlitems.Concat(datafromsummary).ToList();

            // In delete mode the full merged list is shown with the delete bars, even on first
            // load.
            if (TrackAnItemAdapter.isDeleteItems)
            {
                SetDeleteView();
            }
            else if (trackingSummaryApiModel.MailPieces.Count > MinTrackedItemsToDisplay && _firstLoad)
            {
                // Example: 7 merged items on first load are cut to 5 and load-more is offered.
                trackingSummaryApiModel.MailPieces = trackingSummaryApiModel.MailPieces.Take(MinTrackedItemsToDisplay).ToList();
                _moreTrackedItemsToLoad = true;
                recyclerAdapter.UpdateModelList(trackingSummaryApiModel.MailPieces);
            }
            else
            {
                recyclerAdapter.UpdateModelList(trackingSummaryApiModel.MailPieces);
            }

            // Swipe actions and the delete button are enabled only when there is at least one
            // item; in delete mode they stay as SetDeleteView set them.
            if (!TrackAnItemAdapter.isDeleteItems)
            {
                swipeController.SwipeEnabled = trackingSummaryApiModel.MailPieces.Count > 0;
                EnableDeleteButton(trackingSummaryApiModel.MailPieces.Count > 0);
            }
        }

        /// <summary>
        /// Shows the model in delete mode: preselects the long-pressed item, sets button texts and
        /// handlers, disables delete until the selection count enables it, then scrolls to the
        /// long-pressed item if the adapter finds it.
        /// </summary>
        private void SetDeleteView()
        {
            recyclerAdapter.UpdateModelList(trackingSummaryApiModel.MailPieces);
            recyclerAdapter.deleteSelectedMailPiece = longPressedTrackingId;

            TrackingDeleteViews(true);

            btn_select_all.Text = StringResource.select_all;
            btn_select_all.Click -= DeleteSelectAllClick;
            btn_select_all.Click += DeleteSelectAllClick;

            btn_cancel.Text = StringResource.cancel;
            btn_cancel.Click -= CancelDeleteClick;
            btn_cancel.Click += CancelDeleteClick;

            // OnSelectionChanged below re-enables the button if the adapter's delete list already
            // has entries.
            btn_delete.Enabled = false;
            btn_delete.Text = StringResource.delete;
            btn_delete.Click -= DeleteButtonClick;
            btn_delete.Click += DeleteButtonClick;

            OnSelectionChanged(recyclerAdapter.deleteList.Count);
            recyclerAdapter.TrackingDeleteSlideRightAnimationsCount(recycler_view_main);

            var index = recyclerAdapter.GetPositionByMailpiece(longPressedTrackingId);
            longPressedTrackingId = null;
            if (index >= 0)
            {
                recycler_view_main.SmoothScrollToPosition(index);
            }
        }

        /// <summary>
        /// Linear lookup of a summary item's alias by id; returns an empty string when no item
        /// matches.
        /// </summary>
        private string GetAliasFromtrackingSummaryModel(string mailPieceId)
        {
            foreach (MailPieces summaryMailPiece in trackingSummaryApiModel.MailPieces)
            {
                if (summaryMailPiece.MailPieceId == mailPieceId)
                {
                    return summaryMailPiece.Alias;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Scanning the app-download code means the user scanned a card, not a parcel label, so a
        /// redelivery dialog is offered and false stops tracking.
        /// </summary>
        private bool CheckBarcodeFormatIsValid(string barcodeResult)
        {
            if (barcodeResult == UrlStringResource.app_download)
            {
                var dialog = new TooltipDialog(this, StringResource.youve_scanned_a_something_for_you_card,
                    StringResource.are_you_trying_to_arrange_a_redelivery);
                dialog.AddPositiveButton(this, StringResource.go_to_redelivery, () =>
                {
                    TransitionHelper.StartActivity<RedeliveryActivity>(this, FooterViewType.None, TransitionAnimationType.None);
                });
                dialog.AddNegativeButton(this, StringResource.dismiss, () => { });
                dialog.Show();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops and disposes the idle timer and detaches its handler so a pending tick cannot show
        /// the load-more card.
        /// </summary>
        private void DisposeLoadMoreTrackedItemsTimer()
        {
            if (_idleTimer != null)
            {
                _idleTimer.Stop();
                _idleTimer.Elapsed -= IdleTimer_Elapsed;
                _idleTimer.Dispose();
            }
        }

        /// <summary>
        /// Restarts the timer from zero on each call, so the card appears only after 3000 ms with
        /// no new trigger.
        /// </summary>
        private void StartLoadMoreTrackedItemsTimer()
        {
            DisposeLoadMoreTrackedItemsTimer();

            _idleTimer = new System.Timers.Timer(IdleTimeoutMs);
            _idleTimer.Elapsed += IdleTimer_Elapsed;
            _idleTimer.Start();
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the timer is disposed there and the view
        /// change is sent to the main thread.
        /// </summary>
        private void IdleTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DisposeLoadMoreTrackedItemsTimer();

            RunOnMainThread(() =>
            {
                cv_LoadMore.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Tracks a linked reference directly, or opens the collections screen with the linked id
        /// as the collection id.
        /// </summary>
        private async Task StartActivityFromLinkAsync(AppLinkReferenceData referenceData)
        {
            switch (referenceData.ActivityType)
            {
                case ActivityType.TrackItemActivity:
                    await TrackAnItemAsync(referenceData.TrackingId);
                    break;

                case ActivityType.ConsumerCollection:
                    var viewCollectionsIntent = new Intent(this, typeof(ViewCollectionsHybridActivity));
                    viewCollectionsIntent.PutExtra("collection_id",
                        referenceData.TrackingId);
                    TransitionHelper.StartActivity(this, viewCollectionsIntent, FooterViewType.None, TransitionAnimationType.None);
                    break;
            }
        }

        private void OnNotificationsUpdated(object sender, EventArgs e)
        {
            UpdateNotificationsDisplayed();
        }

        /// <summary>
        /// Merges notifications into the summary and rebuilds the list; it does nothing until a
        /// summary has loaded. The last argument says whether any notifications exist.
        /// </summary>
        public void UpdateNotificationsDisplayed()
        {
            if (!successfullyLoadedSummary)
            {
                return;
            }

            TrackingHelper.MergeNotifications(NotificationsManager.Instance.Notifications, trackingSummaryApiModel,
                NotificationsManager.Instance.Notifications?.Count > 0);

            UpdateList();
        }

        /// <summary>
        /// Updates the header and buttons for the number of selected items, but only while the
        /// adapter's header views exist and its delete page is active. Zero disables delete, a
        /// count at least equal to the item total means all selected, and anything else shows the
        /// count.
        /// </summary>
        public void OnSelectionChanged(int selectedCount)
        {
            if (TrackAnItemHeaderViewHolder.text_view_track_item_title != null && _isDeletePage)
            {
                if (selectedCount == 0)
                {
                    TrackAnItemHeaderViewHolder.text_view_recently_tracked.Text = StringResource.Select_items_to_delete;
                    TrackAnItemHeaderViewHolder.text_view_track_item_title.Text = StringResource.track_an_item;
                    allSelected = false;
                    btn_select_all.Text = StringResource.select_all;
                    btn_delete.Enabled = false;
                }
                else if (selectedCount >= trackingSummaryApiModel.MailPieces.Count)
                {
                    TrackAnItemHeaderViewHolder.text_view_track_item_title.Text = StringResource.all_selected;
                    allSelected = true;
                    btn_select_all.Text = StringResource.deselect_all;
                    btn_delete.Enabled = true;
                }
                else
                {
                    // Example: 3 of 7 selected shows "3" followed by the selected text, with
                    // delete enabled.
                    TrackAnItemHeaderViewHolder.text_view_track_item_title.Text = $"{selectedCount.ToString()} {StringResource.selected}";
                    allSelected = false;
                    btn_select_all.Text = StringResource.select_all;
                    btn_delete.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Long-pressing a tracked row outside delete mode clears any old selection and enters
        /// delete mode with that row preselected.
        /// </summary>
        public void ButtonLongClick(int viewTypeId, string[] payload)
        {
            if (payload != null && payload.Length > 0)
            {
                // int.TryParse sets clickedItemPosition to 0 when the payload is not a number.
                int.TryParse(payload[0], out clickedItemPosition);
            }

            if (viewTypeId == Resource.Id.element_items_tracked)
            {

                if (!TrackAnItemAdapter.isDeleteItems)
                {
                    recyclerAdapter.deleteList.Clear();
                    var mailPiece = recyclerAdapter.GetMailPiecesModelByPosition(clickedItemPosition);
                    SetUpDeletePage(true, mailPiece.MailPieceId);
                }
            }
        }

        /// <summary>
        /// Handles adapter clicks. Every click first tries to read a position from payload[0].
        /// Clicks made while deleting are ignored. Otherwise the view id picks track, camera
        /// analytics, reload or row open.
        /// </summary>
        public async void ButtonClick(int viewTypeId, string[] payload)
        {
            if (payload != null && payload.Length > 0)
            {
                int.TryParse(payload[0], out clickedItemPosition);
            }

            if (TrackAnItemAdapter.isDeleteItems)
            {
                // Do nothing prevent is editing
                return;
            }

            switch (viewTypeId)
            {
                case Resource.Id.button_track:
                    TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.TrackEvent);

                    // For the track button payload[0] carries the reference number itself, not a
                    // position.
                    await TrackAnItemAsync(payload[0]);
                    break;
                // Only the analytics event is sent here.
                case Resource.Id.button_camera:
                    if (LoginTokenHelper.IsAnonymousUser)
                    {
                        TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_TrackAnItemSearch.GuestScanABarcodeEvent);
                    }
                    else
                    {
                        TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.CameraEvent);
                    }
                    break;
                case Resource.Id.iv_error_reload:
                    StartTrackingHistory(false);
                    break;
                case Resource.Id.element_items_tracked:
                    // Position 0 resets the list: a fresh adapter replaces the old one, its
                    // handlers are moved across, the list scrolls to the top and is rebuilt from
                    // the current model.
                    if (clickedItemPosition < 1)
                    {
                        recyclerAdapter.HideKeyboardHandler -= RecyclerAdapterHideKeyboardHandler;
                        recyclerAdapter = new TrackAnItemAdapter(this, this, this, DeletePageEnabled);
                        recycler_view_main.SetAdapter(recyclerAdapter);
                        recyclerAdapter.SetDeleteInterface(this);
                        recyclerAdapter.HideKeyboardHandler += RecyclerAdapterHideKeyboardHandler;
                        recycler_view_main.GetLayoutManager().SmoothScrollToPosition(recycler_view_main, null, 0);
                        UpdateList();
                    }
                    else
                    {
                        // Opening a row re-tracks it and passes its SqlId, so a successful result
                        // removes its local no-tracking row.
                        var mailPiece = recyclerAdapter.GetMailPiecesModelByPosition(clickedItemPosition);
                        await TrackAnItemAsync(mailPiece.MailPieceId, mailPiece.SqlId);
                    }

                    break;
            }
        }

        private void DeleteSelectAllClick(object sender, EventArgs e)
        {
            var mailpieceIdIncludesRecentMail = string.Empty;
            // The adapter selects or clears all based on the current button text and returns the
            // next label through the ref argument.
            recyclerAdapter.SelectAllItems(btn_select_all.Text, ref mailpieceIdIncludesRecentMail);
            btn_select_all.Text = mailpieceIdIncludesRecentMail;
            OnSelectionChanged(recyclerAdapter.deleteList.Count);
        }

        /// <summary>
        /// Cancel clears the selection before leaving delete mode so a later entry starts empty.
        /// </summary>
        private void CancelDeleteClick(object sender, EventArgs e)
        {
            recyclerAdapter.deleteList.Clear();
            SetUpDeletePage(false);
            OnSelectionChanged(0);
        }

        /// <summary>
        /// Deleting everything asks for confirmation first; a partial selection is deleted straight
        /// away.
        /// </summary>
        private void DeleteButtonClick(object sender, EventArgs e)
        {
            if (allSelected)
            {
                var dialog = new TooltipDialog(this, StringResource.are_you_sure_you_want_to_delete_all_, string.Empty);
                dialog.AddPositiveButton(this, StringResource.delete_all, () =>
                {
                    DeleteCall();
                });
                dialog.AddNegativeButton(this, StringResource.cancel, null);
                dialog.Show();
            }
            else
            {
                DeleteCall();
            }
        }

        #region -- TrackAnItemBase methods

        /// <summary>
        /// The anonymous login callbacks have no loading UI to start or stop.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.StartedNetwork()
        {
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.FinishedNetwork()
        {
        }

        /// <summary>
        /// The loading dialog is skipped during pull-to-refresh, which has its own indicator, and
        /// while the preview screen is on top.
        /// </summary>
        void INetworkAndHttpClient<TrackingHistoryApiModel>.StartedNetwork()
        {
            if (!_fromSwipeRefresh && !displayPreview && loadingDialog != null)
            {
                loadingDialog.Show();
            }
        }

        void INetworkAndHttpClient<TrackingSummaryApiModel>.StartedNetwork()
        {
            if (!_fromSwipeRefresh && !displayPreview && loadingDialog != null)
            {
                loadingDialog.Show();
            }
        }

        /// <summary>
        /// The history step ends with keepSpinnerShowing still true when it moves on to the
        /// summary, so the spinner stays up until the summary finishes.
        /// </summary>
        void INetworkAndHttpClient<TrackingHistoryApiModel>.FinishedNetwork()
        {
            if (!keepSpinnerShowing)
            {

                layoutSwipeRefresh.Refreshing = false;
                (loadingDialog)?.Hide();
            }
        }

        /// <summary>
        /// End of the chain: clears the busy flag and hides both loading indicators.
        /// </summary>
        void INetworkAndHttpClient<TrackingSummaryApiModel>.FinishedNetwork()
        {
            keepSpinnerShowing = false;
            layoutSwipeRefresh.Refreshing = false;
            (loadingDialog)?.Hide();

            if (!_fromSwipeRefresh)
            {
                // After a normal load, accessibility focus goes to the toolbar's left icon; after
                // a refresh the adapter focuses the first item.
                AccView = toolbar?.iv_left;
            }
        }

        void INetworkAndHttpClient<TrackingHistoryApiModel>.Success(TrackingHistoryApiModel model)
        {
            // A response carrying a deleted reference unsubscribes that item and restarts history.
            // The busy flag is cleared first, since StartTrackingHistory would otherwise return
            // early.
            if (!string.IsNullOrEmpty(model.DeletedReferenceNumber))
            {
                UpdateMailPieceSubscription(true, model.DeletedReferenceNumber, "");
                keepSpinnerShowing = false;
                StartTrackingHistory(false);
            }
            else
            {
                // A normal history response saves its aliases for the summary step and requests
                // the summary with the response's JWT.
                aliasDictionary = AliasHelper.SaveAliasFromHistory(model);
                StartTrackingSummary(model.Jwt);
            }
        }

        /// <summary>
        /// Stores the summary, applies the history aliases, and rebuilds the list through
        /// UpdateNotificationsDisplayed. It also collects sender names and logos into the cache
        /// when the cache says it needs updating. A null model or null MailPieces is ignored.
        /// </summary>
        void INetworkAndHttpClient<TrackingSummaryApiModel>.Success(TrackingSummaryApiModel model)
        {
            if (model == null || model.MailPieces == null)
            {
                return;
            }

            if (_firstLoad)
            {
                // Example: asked for 6 on first load and given exactly 6, so there is at least one
                // more; only 5 are kept and load-more is enabled. Fewer than 6 means everything
                // fit.
                if (model.MailPieces?.Count == MinTrackedItemsForApi)
                {
                    _moreTrackedItemsToLoad = true;
                    model.MailPieces = model.MailPieces.Take(MinTrackedItemsToDisplay).ToList();
                }
            }
            else
            {
                // Any later load asked for the full page size, so nothing is left to load.
                _moreTrackedItemsToLoad = false;
                TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.FullItemsLoadedEvent());
            }

            // The summary is stored and the busy flag cleared before the merge, since UpdateList
            // reads both.
            successfullyLoadedSummary = true;
            trackingSummaryApiModel = model;
            keepSpinnerShowing = false;
            AliasHelper.AddAliasToSummaryModel(model, aliasDictionary);
            UpdateNotificationsDisplayed();

            // The recently-tracked view event and first-item focus apply only when the adapter has
            // items after the rebuild.
            if (recyclerAdapter.HasItems())
            {
                TealiumHelper.TrackView(Application, TealiumViewType.TrackAnItem_RecentlyTrackedItems, null);

                if (_fromSwipeRefresh)
                {
                    recyclerAdapter.sendFocusToFirstItem = true;
                }
            }

            if (MonkeyCacheTrackAnItem.ShouldUpdateCache())
            {
#pragma warning disable CA1416
                // A sender is added when the list is empty, or when its name differs from the
                // first stored entry. Only the first entry is compared, so a name that differs
                // from it is added each time it occurs.
                foreach (MailPieces mailPiece in model.MailPieces)
                {
                    if (SenderLogoMappingModel.Senders.Count == 0)
                    {
                        if (!string.IsNullOrEmpty(mailPiece?.Preadvice?.SenderName))
                        {
                            SenderLogoMappingModel.Senders.Add(new SenderLogoDetails()
                            {
                                SenderLogoUrl = mailPiece.Preadvice.SenderLogo,
                                SenderName = mailPiece.Preadvice.SenderName
                            });
                        }
                    }
                    else if (SenderLogoMappingModel.Senders.FirstOrDefault()?.SenderName != mailPiece?.Preadvice?.SenderName)
                    {
                        if (!string.IsNullOrEmpty(mailPiece?.Preadvice?.SenderName))
                        {
                            SenderLogoMappingModel.Senders.Add(new SenderLogoDetails()
                            {
                                SenderLogoUrl = mailPiece.Preadvice.SenderLogo,
                                SenderName = mailPiece.Preadvice.SenderName
                            });
                        }
                    }
                }
#pragma warning restore CA1416

                // The cache is written only when at least one sender was collected.
                if (SenderLogoMappingModel.Senders.Count > 0)
                {
                    MonkeyCacheTrackAnItem.SetCache(SenderLogoMappingModel);
                }
            }
        }
        /// <summary>
        /// Only anonymous-token results for sender logos matter here; they are passed to the logo
        /// connection manager.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            if (model.anonTokenType == AnonTokenType.SenderLogo)
            {
                SenderLogoConnectionManager?.RefreshToken_Success(model);
            }
        }
        #endregion
        /// <summary>
        /// A valid Hmpo result opens the Hmpo screen with the shared PanNumber and the serialized
        /// model, then clears PanNumber.
        /// </summary>
        void INetworkAndHttpClient<TrackingHmpoApiModel>.Success(TrackingHmpoApiModel model)
        {
            var intent = new Intent(this, typeof(TrackAnItemHmpoActivity));
            intent.PutExtra("key_tracking_number", PanNumber);
            intent.PutExtra("key_hmpo_model", JsonHelper.Serialize(model));
            TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.TrackAnItem, TransitionAnimationType.None);
            PanNumber = string.Empty;
        }

        /// <summary>
        /// A failed Hmpo request opens the verification screen with the same PanNumber, which is
        /// kept for that screen.
        /// </summary>
        void INetworkAndHttpClient<TrackingHmpoApiModel>.FailedNetwork(NetworkError model)
        {
            var intent = new Intent(this, typeof(TrackAnItemVerifyHmpoActivity));
            intent.PutExtra("key_tracking_number", PanNumber);
            TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.TrackAnItem, TransitionAnimationType.None);
        }

        /// <summary>
        /// This response starts the Hmpo tracking request for PanNumber. The single &amp; between
        /// the two bools gives the same value as &amp;&amp;.
        /// </summary>
        async void INetworkAndHttpClient<TrackingHmpoErrorModel>.Success(TrackingHmpoErrorModel model)
        {
            await ConnectionManager?.StartHmpoTrackingRequestAsync(PanNumber, null, CyberSecurityEdgeServerSetting.IsEnabled & LoginTokenHelper.IsAnonymousUser);
        }

        void INetworkAndHttpClient<TrackingHmpoErrorModel>.FailedNetwork(NetworkError model)
        {
            // Error code E1671, compared case-insensitively, gets a dialog saying the code is not
            // recognised and no retry.
            if (model?.ErrorCode?.ToUpperInvariant() == "E1671")
            {
                var noHistoryDialog = new TooltipDialog(this, StringResource.oops, StringResource.we_dont_seem_to_recognize_this_tracking_code_);
                noHistoryDialog.AddPositiveButton(this, StringResource.ok, () => { });
                noHistoryDialog.Show();
            }
            else
            {
                string tealiumError;
                // Any other failure shows the connection message if the server message matches the
                // internet-connection text, and the general message otherwise; try again re-tracks
                // PanNumber.
                if (model?.Message != null &&
                    model.Message.Equals(StringResource.oops_something_went_wrong_please_check_your_internet_connection,
                        StringComparison.OrdinalIgnoreCase))
                {
                    tealiumError = StringResource.something_went_wrong_please_check_;
                }
                else
                {
                    tealiumError = StringResource.something_went_wrong_please_;
                }

                var dialog = new TooltipDialog(this, StringResource.oops, tealiumError);
                dialog.AddPositiveButton(this, StringResource.try_again, async () =>
                {
                    await TrackAnItemAsync(PanNumber);
                });
                dialog.AddNegativeButton(this, StringResource.cancel, () => { });
                dialog.Show();
            }
        }

        /// <summary>
        /// A failed sender-logo token refresh is passed to the logo connection manager; other token
        /// types are ignored.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            if (model.anonTokenType == AnonTokenType.SenderLogo)
            {
                SenderLogoConnectionManager?.RefreshToken_Failed();
            }
        }

        /// <summary>
        /// History failure ends the chain: clears the busy flag and loaded state, hides the dialog
        /// and shows the message in the list's error row, whose reload icon calls
        /// StartTrackingHistory again.
        /// </summary>
        void INetworkAndHttpClient<TrackingHistoryApiModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(Application, model);
            keepSpinnerShowing = false;
            successfullyLoadedSummary = false;
            (loadingDialog)?.Hide();
            recyclerAdapter.SetErrorLoadingString(model.Message);
        }

        /// <summary>
        /// Summary failure marks the summary as not loaded, so notification merges stop, and shows
        /// the error in the list; the busy flag is cleared by the summary FinishedNetwork callback.
        /// </summary>
        void INetworkAndHttpClient<TrackingSummaryApiModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(Application, model);
            successfullyLoadedSummary = false;
            recyclerAdapter.SetErrorLoadingString(model.Message);
        }
    }
}
