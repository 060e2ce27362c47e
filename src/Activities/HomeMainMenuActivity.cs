/*
 * Drives the app's home screen, which has five parts: an advert carousel that wraps using padding
 * copies of its first and last advert and slides itself every 8 seconds, a list of journey cards
 * whose fourth card depends on settings and a delivery-preference request, a rotating ticker of
 * tracking messages, a nearby customer service point panel, and a slide-out account menu. OnCreate
 * builds the views and starts the loads. OnResume refreshes preferences, the service point,
 * notifications and the notification-permission prompt, and OnPause and OnDestroy stop what
 * OnResume starts. There is one completion flag for each asynchronous load: service point, address
 * and delivery preferences. CheckIfReadyToRenderImageOverlays draws the overlay and top images
 * only once all three flags are set. Network results come back through the INetworkAndHttpClient
 * callbacks this activity implements.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Security;
using Android.Gms.Common;
using Android.Graphics;
using Android.OS;
using Android.Speech.Tts;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using Android.Views.Animations;
using JKB.SlideMenu;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.JourneyOnboarding;
using SelveTor.Droid.JourneyRedelivery;
using SelveTor.Droid.JourneySendAnItem;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.RecycleView.Helper;
using SelveTor.Droid.Interface;
using SelveTor.Droid.Notification;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using Library.SelveTor.Shared.Adverts;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Tealium;
using Tealium.Common.Enums;
using Tealium.Common.Utils;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;
using AndroidX.Preference;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using SelveTor.Droid.LocationServices;
using Android.Locations;
using AndroidX.Core.Widget;
using SelveTor.Droid.JourneyMessageCenter;
using SelveTor.Droid.JourneyTrackAnItem;
using Library.SelveTor.Shared.Tealium.Global;
using Debug = System.Diagnostics.Debug;
using Timer = System.Timers.Timer;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Locked to portrait, with the soft keyboard panning the window and starting hidden. The
    /// activity is its own listener for several things: the security provider install, the ticker's
    /// view factory, three kinds of network callback, taps on the vertical cards and touches on the
    /// carousel's inner RecyclerView.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class HomeMainMenuActivity : ConsentManagerActivity, ProviderInstaller.IProviderInstallListener, ViewSwitcher.IViewFactory, INetworkAndHttpClient<CustomerServicePointModel>, INetworkAndHttpClient<HelpOpeningHourResponseModel>, INetworkAndHttpClient<TrackingEventsApiModel>, IGenericListAdapter, RecyclerView.IOnItemTouchListener
    {
        LinearLayout _llRoot;
        LinearLayout _notificationsRoot;
        FrameLayout fl_csp_parent;
        LinearLayout linear_layout_csp;
        FrameLayoutInnerShadow fl_csp_innershadow;
        TextviewPrimary _tvLocalCspName;
        TextviewPrimary _tvLocalCspStatus;
        TextviewPrimary _cspTitle;
        /// <summary>
        /// Dots under the carousel; its page count is the real advert count, without the two
        /// padding copies.
        /// </summary>
        PageControl pagecontrol;
        /// <summary>
        /// Built from advertsCollection, so it includes the padding copies and card index equals
        /// pager position.
        /// </summary>
        List<Advert> horizontalCards;
        List<HomeCard> verticalCards;
        MainMenuHorizontalCardViewAdapter adapter;
        MainMenuActivityCardViewAdapter verticalAdapter;
        ViewPager2 viewPager;
        /// <summary>
        /// Adverts as returned by AdvertCardManager, without padding.
        /// </summary>
        List<Advert> adverts;
        TextSwitcher switcher;
        /// <summary>
        /// Minimum height of the notifications row; it only ever grows, to the tallest row seen
        /// while messages rotate.
        /// </summary>
        int multilineSwitcherHeight;
        DeliveryPreferenceService deliveryPreferenceService;
        NestedScrollView nestedScroll;
        /// <summary>
        /// Index in notifications of the message on screen; wrapped back to 0 whenever it reaches
        /// the count.
        /// </summary>
        int notificationIndex;
        /// <summary>
        /// Public and static, so it outlives any one instance of this activity; OnStart reloads the
        /// postcode title when it is true and clears it after a load that does not throw.
        /// </summary>
        public static bool userDefaultAddressChanged;
        /// <summary>
        /// Five-second ticker timer, created once per resume in DisplayNotifications and disposed
        /// and set to null in OnPause and OnDestroy, so the next resume builds a new one.
        /// </summary>
        CustomTimer customTimer;
        /// <summary>
        /// One-shot delay before the notification prompt; replaced by each NotificationTimer call
        /// and disposed only in OnDestroy.
        /// </summary>
        System.Timers.Timer pushNotificationTimer;
        ImageView messageCentreIcon;
        /// <summary>
        /// Service point in the form the services-near-you screen takes; the panel click does
        /// nothing until this is set and localCspLoaded is true.
        /// </summary>
        OfficeLocation localCsp;
        bool localCspLoaded;
        /// <summary>
        /// Request code sent with the notification permission request and matched in
        /// OnRequestPermissionsResult.
        /// </summary>
        const int RequestPushNotificationPermission = 400;
        /// <summary>
        /// Auto-advances the carousel every 8 seconds; null while the activity is paused.
        /// </summary>
        System.Timers.Timer carouselAutoSlideTimer;
        /// <summary>
        /// Adverts padded with a copy of the last one at the front and a copy of the first at the
        /// end; empty when there are no adverts.
        /// </summary>
        List<Advert> advertsCollection;
        ImageView accountIcon;
        LinearLayout accountIconLayout;
        MyAccountSlideOutMenuAdapter adapterSlideOutMenu;
        SlideMenuLayout slideMenuLayout;
        /// <summary>
        /// Completion flags read by CheckIfReadyToRenderImageOverlays. Each is set in a finally
        /// block or in a callback, so it is set on success and on handled failure alike.
        /// </summary>
        bool _hasCspFinished;
        bool _hasDeliveryPreferencesFinished;
        bool _hasGetAddressFinished;
        FrameLayout _fl_homepage_top_image;
        ImageView _iv_top;

        /// <summary>
        /// Shared by OnCreate and OnStart to fetch the user's addresses.
        /// </summary>
        MyAccountService myAccountService = new MyAccountService(HelperGeneral.HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(null, null), 30);
        List<string> notifications = new List<string>();
        string postcode = string.Empty;
        bool isFirstLoad = true;
        /// <summary>
        /// Request code passed to LocationManagerHelper.StartLocation.
        /// </summary>
        public int LocationPermissionResultCode = 12;

        /// <summary>
        /// False, so consent is shown only through DisplayIfNotConsented, after the onboarding
        /// check in OnCreate.
        /// </summary>
        protected override bool AutoDisplayConsentManager => false;
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Home;
        protected override Library.SelveTor.Portable.Enums.InformationMessagePageIds PageId => Library.SelveTor.Portable.Enums.InformationMessagePageIds.HomePage;

        /// <summary>
        /// Intent extra key. When it is true, OnCreate calls UpdateFirebase once and then removes
        /// the key.
        /// </summary>
        public const string UserEnteredLoginDetailsOrRegistered = "UserEnteredLoginDetailsOrRegistered";

        /// <summary>
        /// Builds the whole screen in order. Because the method is async void, each await that does
        /// not finish at once returns control to Android. OnStart, OnResume and the network
        /// callbacks can therefore run while later parts of this method (the card adapter, header
        /// icons, slide menu) are still unset.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Tealium global variables for the logged-in user are set before this screen tracks
            // anything.
            Library.SelveTor.Shared.Tealium.Global.TealiumGlobalVariables.SetTealiumGlobalVariablesForLoggedInUser(new KeyChainHelper());

            // A pending app link opens its target screen over home. Clearing the data afterwards
            // stops the same link opening again when the activity is next created.
            if (HelperGeneral.AppLinkManager.HasData())
            {
                StartActivityFromLink(HelperGeneral.AppLinkManager.ReferenceData);
                HelperGeneral.AppLinkManager.ClearData();
            }

            // The login-or-register extra triggers UpdateFirebase once; removing the key keeps a
            // re-created activity from repeating it.
            if (IntentHelper.ContainsKey(Intent, UserEnteredLoginDetailsOrRegistered) && Intent.GetBooleanExtra(UserEnteredLoginDetailsOrRegistered, false))
            {
                UpdateFirebase();
                IntentHelper.ClearKey(Intent, UserEnteredLoginDetailsOrRegistered);
            }
            // when savedInstanceState is not null then the Activity was re-initialized (for example the device was rotated).
            if (savedInstanceState == null)
            {
                // uses google play to update TLS certificates
                ProviderInstaller.InstallIfNeededAsync(this, this);
            }

            SetContentView(Resource.Layout.activity_home_main_menu);

            // The accent colour is applied only when the hosted config supplies one.
            if (!string.IsNullOrWhiteSpace(RmHostedAppConfigManager.Instance?.HomepageAccentColour))
            {
                var lLLinear = FindViewById<LinearLayout>(Resource.Id.linear_layout_root);
                lLLinear?.SetBackgroundColor(BaseActivity.GetAccentColour());
            }
            // The service point panel stays hidden until SetLocalServicePoint receives a model.
            fl_csp_parent = FindViewById<FrameLayout>(Resource.Id.frame_layout_csp);
            fl_csp_parent.Visibility = ViewStates.Gone;
            _fl_homepage_top_image = FindViewById<FrameLayout>(Resource.Id.frame_layout_homepage_top_image);
            _iv_top = FindViewById<ImageView>(Resource.Id.iv_help_banner);
            linear_layout_csp = FindViewById<LinearLayout>(Resource.Id.linearLayoutCsp);
            fl_csp_innershadow = FindViewById<FrameLayoutInnerShadow>(Resource.Id.fl_csp_innershadow);
            // Gives the inner shadow frame the service point layout it is drawn over.
            fl_csp_innershadow.viewBelow = linear_layout_csp;
            _notificationsRoot = FindViewById<LinearLayout>(Resource.Id.ll_notification_root);

            // Set red notification icon's colour
            FindViewById<ImageView>(Resource.Id.icon_red_notifications).SetColorFilter(ColorHelper.RedHexD40918);

            // Set arrow notification icon
            FindViewById<ImageView>(Resource.Id.icon_arrow_notifications).SetImageResource(Resource.Drawable.icon_righttriangle);

            // SetFactory makes the switcher ask MakeView for its child text views; the in and out
            // animations play on each SetText, not on SetCurrentText.
            switcher = FindViewById<TextSwitcher>(Resource.Id.notificationsTextSwitcher);
            switcher.SetFactory(this);
            var animIn = AnimationUtils.LoadAnimation(this, Resource.Animation.move_up_through_fade);
            var animOut = AnimationUtils.LoadAnimation(this, Resource.Animation.move_up_through_fade_out);
            switcher.InAnimation = animIn;
            switcher.OutAnimation = animOut;

            _tvLocalCspName = FindViewById<TextviewPrimary>(Resource.Id.tv_local_csp_name);
            _tvLocalCspName.SetPadding(10, 0, 6, 0);

            _tvLocalCspStatus = FindViewById<TextviewPrimary>(Resource.Id.tv_local_csp_status);
            _tvLocalCspStatus.SetPadding(10, 5, 6, 0);

            // Shows the last saved service point name at once, before the request in OnResume
            // returns; with no saved name the placeholder text is shown instead.
            if (PreferenceManager.GetDefaultSharedPreferences(this).Contains(KeyLocalCSPOfficeName))
            {
                var officeName = PreferenceManager.GetDefaultSharedPreferences(this).GetString(KeyLocalCSPOfficeName, string.Empty);
                FontHelper.SetStyle(this, _tvLocalCspName, officeName, Library.SelveTor.Portable.Enums.FontSizeType.SpChange1, Library.SelveTor.Portable.Enums.FontFaceType.Bold, Library.SelveTor.Shared.Helper.ColorHelper.BlackHex2A2A2D);
            }
            else
            {
                FontHelper.SetStyle(this, _tvLocalCspName, "Searching...", Library.SelveTor.Portable.Enums.FontSizeType.SpChange1, Library.SelveTor.Portable.Enums.FontFaceType.Bold, Library.SelveTor.Shared.Helper.ColorHelper.BlackHex2A2A2D);
            }

            // Both the status and its times must be saved to rebuild the styled status line; if
            // either is missing, the line starts empty.
            if (PreferenceManager.GetDefaultSharedPreferences(this).Contains(KeyLocalCSPOfficeStatus) &&
                PreferenceManager.GetDefaultSharedPreferences(this).Contains(KeyLocalCSPOfficeStatusText))
            {
                var statusText = PreferenceManager.GetDefaultSharedPreferences(this).GetString(KeyLocalCSPOfficeStatus, string.Empty);
                var statusTimes = PreferenceManager.GetDefaultSharedPreferences(this).GetString(KeyLocalCSPOfficeStatusText, string.Empty);

                var spanString = GenerateSpannableStringForStatus(statusText, statusTimes);

                _tvLocalCspStatus.SetText(spanString, TextView.BufferType.Spannable);
            }
            else
            {
                FontHelper.SetStyle(this, _tvLocalCspStatus, "", FontSizeType.SpChange2, FontFaceType.Bold, Library.SelveTor.Shared.Helper.ColorHelper.GreenHex47831E);
            }

            // Every tap is tracked, but the services-near-you screen opens only after a service
            // point has loaded. The first such tap stores KeyLocalCSPFirstTimeClicked and adds
            // openCSPPopupFirstTime, so that extra is sent only until the preference exists.
            FindViewById<LinearLayout>(Resource.Id.linearLayoutCsp).Click += (c, e) =>
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.CustomerServicePointEvent);

                if (localCsp != null && localCspLoaded)
                {
                    if (!PreferenceManager.GetDefaultSharedPreferences(this).Contains(KeyLocalCSPFirstTimeClicked))
                    {
                        var prefEditor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
                        prefEditor?.PutBoolean(KeyLocalCSPFirstTimeClicked, true).Apply();

                        var intent = new Intent(this, typeof(ServicesNearYouResultActivity));
                        intent.PutExtra("officeIntentString", JsonHelper.Serialize(localCsp));
                        intent.PutExtra("openCSPPopupFirstTime", true);
                        intent.PutExtra("cameHereFromHomeScreen", true);
                        TransitionHelper.StartActivity(this, intent, FooterViewType.Nothing, TransitionAnimationType.None);
                    }
                    else
                    {
                        var intent = new Intent(this, typeof(ServicesNearYouResultActivity));
                        intent.PutExtra("officeIntentString", JsonHelper.Serialize(localCsp));
                        intent.PutExtra("cameHereFromHomeScreen", true);
                        TransitionHelper.StartActivity(this, intent, FooterViewType.Nothing, TransitionAnimationType.None);
                    }
                }
            };

            _llRoot = FindViewById<LinearLayout>(Resource.Id.linear_layout_root);
            _llRoot.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            // Setup adverts carousel
            adverts = AdvertCardManager.Instance.GetAdverts();
            advertsCollection = new List<Library.SelveTor.Portable.Models.WebService.AppConfig.Advert>();
            if (adverts != null && adverts.Count > 0)
            {
                advertsCollection.AddRange(adverts);

                // Adding infinite data to view pager
                var count = adverts.Count;
                // For adverts [A, B, C], count is 3: A is appended and C inserted at the front,
                // giving [C, A, B, C, A] with the real adverts at pages 1 to 3.
                advertsCollection.Add(adverts[0]);
                advertsCollection.Insert(0, adverts[count - 1]);
            }
            else
            {
                // With no adverts the collection stays empty; the event is logged and the carousel
                // is built with no pages.
                SentryAnalyticsHelper.TrackEvent(typeof(HomeMainMenuActivity), "adverts is null or count is 0");
            }
            // Adapting keeps the padded order, so horizontal card index and pager position stay in
            // step.
            horizontalCards = new SelveTor.Droid.HelperGeneral.AdvertCardActionAdapter(this, thisViewType).Adapt(advertsCollection);
            viewPager = FindViewById<ViewPager2>(Resource.Id.viewPager);
            viewPager.Orientation = ViewPager2.OrientationHorizontal;
            viewPager.OffscreenPageLimit = 1;
            adapter = new MainMenuHorizontalCardViewAdapter(horizontalCards);
            viewPager.Adapter = adapter;
            viewPager.SetPageTransformer(new CarouselPageTransformer(Resource.Dimension.marginStartEnd, Resource.Dimension.marginStartEnd));
            viewPager.SetClipToPadding(false);
            viewPager.AddItemDecoration(new CarouselItemDecorator(Resource.Dimension.offsetPage));
            // Starts on page 1, the first real advert, without animation, so the front copy is not
            // shown first.
            viewPager.SetCurrentItem(1, false);
            // Each page change goes to PositionChanged, which moves the dots, may jump off a
            // padding copy and tracks the swipe.
            viewPager.RegisterOnPageChangeCallback(new CarouselOnCardPositionChangeCallback((position) => { PositionChanged(position); }));

            nestedScroll = FindViewById<NestedScrollView>(Resource.Id.horizontal_scroll);
            nestedScroll.SetOnScrollChangeListener(new ScrollListener(this));

            // ViewPager2 holds its pages in an inner RecyclerView at child 0. Attaching this
            // activity there sends carousel touches to OnInterceptTouchEvent, which stops the
            // scroll parent taking them and restarts the auto-slide timer.
            if (viewPager.ChildCount > 0 && viewPager.GetChildAt(0) is RecyclerView recyclerView)
            {
                recyclerView.AddOnScrollListener(new CarouselOnScrollListener(horizontalCards));
                recyclerView.AddOnItemTouchListener(this);
            }

            pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
            // The dot count is the real advert count; with null adverts the count is not set here.
            if (adverts != null)
            {
                pagecontrol.Pages = adverts.Count();
            }
            pagecontrol.PageIndicatorTintColor = Library.SelveTor.Shared.Helper.ColorHelper.RMGreyHexDADADA;
            pagecontrol.CurrentPageIndicatorTintColor = Library.SelveTor.Shared.Helper.ColorHelper.RedHexD40918;
            pagecontrol.CurrentPage = 0;

            // Card order matters. MessageRowSelection maps positions 0, 1 and 2 to track, send and
            // missed delivery, and DisplayNotifications puts the unvisited count on card 0.
            // GetDeliveryPreferences may append a fourth card.
            verticalCards = new List<HomeCard>(new List<HomeCard>
            {
                new HomeCard
                {
                    Title = StringResource.track,
                    Description = StringResource.all_your_items,
                    CardIconId = Resource.Drawable.icon_track,
                    Highlighted = true
                },
                new HomeCard
                {
                    Title = StringResource.send,
                    Description = StringResource.items_returns_and_well_collect,
                    CardIconId = Resource.Drawable.icon_send,
                    Highlighted = true
                },
                new HomeCard
                {
                    Title = StringResource.missed_your_delivery,
                    Description = StringResource.book_a_redelivery_to_fit_,
                    CardIconId = Resource.Drawable.icon_missedyourdelivery,
                    Highlighted = true
                }
            }.Where(x => x != null).ToList());

            // Awaited before the adapter exists, so any fourth card goes straight into
            // verticalCards. The null-conditional adapter calls inside it do nothing at this
            // point.
            await GetDeliveryPreferences();

            var recyclerViewVertical = FindViewById<RecyclerView>(Resource.Id.vertical_recyclerview);
            recyclerViewVertical.NestedScrollingEnabled = true;
            verticalAdapter = new MainMenuActivityCardViewAdapter(verticalCards, this);
            var verticalLinearLayoutManager = new LinearLayoutManager(this);
            recyclerViewVertical.SetLayoutManager(verticalLinearLayoutManager);
            recyclerViewVertical.SetAdapter(verticalAdapter);
            // Only shows a dialog when Google Play services are unavailable.
            IsPlayServicesAvailable();
            BiometricsHelper.AskToUseBiometrics(this, BiometricsActivity.BiometricsType.Home);

            // Starting minimum height for the notifications row; the ticker raises it as taller
            // messages appear.
            multilineSwitcherHeight = (int)ResourcesHelper.GetDimension(this, Resource.Dimension.height_multiline_switcher);
            _notificationsRoot?.SetMinimumHeight(multilineSwitcherHeight);

            if (isFirstLoad)
            {
                isFirstLoad = false;
            }

            // ADD CLICK EVENTS TO ICONS IN HEADER BAR:

            messageCentreIcon = FindViewById<ImageView>(Resource.Id.iv_home_message_centre);
            // Each header icon gets its handler only when FindViewById found it.
            if (messageCentreIcon != null)
            {
                messageCentreIcon.Click += (c, e) =>
                {
                    Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.MessageCentreEvent);
                    TransitionHelper.StartActivity<MessageCentreActivity>(this, thisViewType);
                };
            }

            accountIconLayout = FindViewById<LinearLayout>(Resource.Id.accountIconLayout);
            accountIcon = FindViewById<ImageView>(Resource.Id.accountIcon);

            // Both the icon and its surrounding layout open the slide menu; OnDestroy removes the
            // same handlers.
            if (accountIcon != null)
            {
                accountIconLayout.Click += OnAccountIconClicked;
                accountIcon.Click += OnAccountIconClicked;
            }

            try
            {
                // Only the first address's postcode is used in the title. Only
                // UnauthorisedException is caught, but the finally block marks the address load
                // done on every outcome.
                var response = await myAccountService.GetAddressesAsync();
                _cspTitle = FindViewById<TextviewPrimary>(Resource.Id.tv_nearby_csp_title);
                _cspTitle.SetPadding(10, 0, 6, 5);


                if (response?.ResponseBody != null && response.ResponseBody.Any())
                {
                    postcode = response.ResponseBody?.FirstOrDefault()?.PostCode ?? string.Empty;

                    if (!string.IsNullOrEmpty(postcode))
                    {
                        FontHelper.SetStyle(this, _cspTitle, UnicodeHelper.GetStringWithNonBreakingSpaces(string.Format(StringResource.nearest_customer_service_, postcode)), FontSizeType.Sp, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                        // Recolours the postcode inside the title red.
                        _cspTitle?.SetStringStyleColor(string.Format(StringResource.nearest_customer_service_, postcode), ColorHelper.RedHexD40918, postcode, true, false);
                    }
                    else
                    {
                        FontHelper.SetStyle(this, _cspTitle, UnicodeHelper.GetStringWithNonBreakingSpaces(string.Format(StringResource.your_customer_service_point_based_on_your_postcode_, "")), FontSizeType.Sp, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                    }
                }
                else
                {
                    FontHelper.SetStyle(this, _cspTitle,
                        UnicodeHelper.GetStringWithNonBreakingSpaces(
                            string.Format(StringResource.your_customer_service_point_based_on_your_postcode_, "")),
                        FontSizeType.Sp,
                        FontFaceType.Regular,
                        ColorHelper.RMGreyHex404044);
                }
            }
            catch (UnauthorisedException ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex);
            }
            finally
            {
                // Marks the address step done for the overlay gate.
                _hasGetAddressFinished = true;
                CheckIfReadyToRenderImageOverlays();
            }

            // Check if user should see the onboarding
            if (OnboardingHelper.ShouldShow(this))
            {
                // Turns off the automatic service message while onboarding is opened.
                this.AutoDisplayServiceMessage = false;
                TransitionHelper.StartActivity<OnboardingActivity>(this);
            }
            else
            {
                // Consent is shown here only when onboarding is skipped, since
                // AutoDisplayConsentManager is false.
                DisplayIfNotConsented();
            }

            // Creates the auto-slide timer unless OnResume already did.
            this.InitiateCarouselAutoSlideTimer();
            this.slideMenuLayout = FindViewById<SlideMenuLayout>(Resource.Id.my_account_slide_menu_layout);
            // Toolbar for the account slide menu; its back action closes the menu.
            var mACustomToolbar = new CustomToolbar(this, StringResource.account, null, null, showBackButton: false, onAccountBackPressedAction: OnAccountSlideMenuBackPressed, showCloseButton: false, showHelpButton: false,
                                        showProfileButton: false, showDownloadShareButton: false, isOpen: false);
            var recyclerViewSlideMenu = FindViewById<RecyclerView>(Resource.Id.my_account_list_slide_menu);
            recyclerViewSlideMenu.NestedScrollingEnabled = false;
            // Rows come from GetRowsDefinition in display order.
            this.adapterSlideOutMenu = new MyAccountSlideOutMenuAdapter(this, GetRowsDefinition());
            var mALinearLayoutManager = new LinearLayoutManager(this);
            recyclerViewSlideMenu.SetLayoutManager(mALinearLayoutManager);
            recyclerViewSlideMenu.SetAdapter(this.adapterSlideOutMenu);
            // Any touch event on the slide menu layout closes the left slide.
            this.slideMenuLayout.Touch += SlideMenuLayout_Touch;

            var textViewSeeWhatsThere = FindViewById<TextviewPrimary>(Resource.Id.textview_whats_new);
            // The link reopens onboarding through SeeWhatsNewClick.
            textViewSeeWhatsThere.SetTextLink(StringResource.see_whats_new, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, SeeWhatsNewClick);

            // Location services:
            CheckFirstLaunchAfter15Point2();

            //Do not show the location pop-up if the user is on this App version before this feature and it is not the first load
            if (PreferencesHelper.GetPost_16_2() && !PreferencesHelper.GetEpopLocationFirstLoad())
            {
                PreferencesHelper.SetPost_16_2();
                TealiumConsentHelper.PermanentlyRevokeUserConsentCategories_Internal();

                // The location request uses LocationPermissionResultCode as its request code.
                LocationManagerHelper locationManagerHelper = new LocationManagerHelper(this);
                locationManagerHelper.StartLocation(LocationPermissionResultCode);
            }

            var minHeight = (int)ResourcesHelper.GetDimension(Android.App.Application.Context, Resource.Dimension.height_csp_minimum_height);
            linear_layout_csp?.SetMinimumHeight(minHeight);
            // The result comes back through the HelpOpeningHourResponseModel callbacks further
            // down.
            GetCustomerExperienceCenterOpeningHours();
        }

        /// <summary>
        /// Closes the account menu on every touch event the slide menu layout raises.
        /// </summary>
        private void SlideMenuLayout_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            slideMenuLayout.CloseLeftSlide();
        }

        /// <summary>
        /// Shows a one-time update dialog whose OK button logs the user out. The status is stored
        /// before the dialog is shown, so the dialog does not come back on later launches even if
        /// OK is never tapped. It is skipped while the activity is finishing, and Java exceptions
        /// are only logged.
        /// </summary>
        private void CheckFirstLaunchAfter15Point2()
        {
            try
            {
                if(!this.IsFinishing)
                {
                    if (!PreferencesHelper.GetPost15Point2Status(this))
                    {
                        PreferencesHelper.SetPost15Point2Status(this);

                        var dialog = new TooltipDialog(this, "Version Update", "For this SelveTor App update you will need to log in again, apologies for any inconvenience this may cause");
                        dialog.AddPositiveButton(this, "OK", () =>
                        {
                            LogUserOut(this);
                        });
                        dialog.Show();
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex);
            }
        }

        /// <summary>
        /// Builds the account slide-menu rows in display order; each row tracks its Tealium event
        /// before acting. Rows that open an activity use ClearTop and SingleTop, so an instance of
        /// the target already in the task is brought forward instead of stacked again. Manage
        /// account and purchase history also close the menu; the other rows leave it open. Logout
        /// asks for confirmation and calls LogoutUser only from the positive button.
        /// </summary>
        private List<MyAccountSlideOutMenu> GetRowsDefinition()
        {
            return new List<MyAccountSlideOutMenu>
            {
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.manage_account,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.MyAccountEvent);
                        var intent = new Intent(this, typeof(ManageAccountActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.SlideLeftRight);
                        OnAccountSlideMenuBackPressed();
                    },
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_myaccount_mine
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.purchase_history,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.PurchaseHistoryEvent);
                        var intent = new Intent(this, typeof(MyHistoryActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.SlideLeftRight);
                        OnAccountSlideMenuBackPressed();
                    }, RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_account_purchaisehistory
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.app_settings,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.SettingsEvent);
                        var intent = new Intent(this, typeof(SettingsActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.SlideLeftRight);
                    }, RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_myaccount_settings
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.change_cookie_consent,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More_Settings.ChangeConsentPreferencesEvent);
                        ChangeConsentPrefences();
                    }, RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_consent
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.accessibility_and_legal,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.LegalEvent);
                        var intent = new Intent(this, typeof(LegalActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.SlideLeftRight);
                    }, RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_myaccount_legal
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.feedback,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.FeedbackEvent);
                        new SelveTor.Droid.Dialogs.EnjoyingOurAppDialog(this).Show();
                    },
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_myaccount_feedback
                },
                 new MyAccountSlideOutMenu()
                {
                    Title = StringResource.sustainability,
                    Action = () =>
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.SustainabilityEvent);
                        // The sustainability row shows a dialog fragment tagged
                        // green_credentials_fragment rather than opening an activity.
                        var fragmentManager = SupportFragmentManager.BeginTransaction();
                        var alert = new SelveTor.Droid.JourneyTrackAnItem.TrackAnItemGreenCredentialsFragment();
                        alert.Show(fragmentManager, "green_credentials_fragment");
                    },
                    RightIconResourceId = Resource.Drawable.icon_arrow_right_red,
                    LeftIconResourceId = Resource.Drawable.icon_action_greenleaf
                },
                new MyAccountSlideOutMenu()
                {
                    Title = StringResource.logout,
                    Action = () =>
                    {
                        var dialog = new TooltipDialog(this, StringResource.logging_out, StringResource.if_you_log_out_of_your_account_);
                        dialog.AddPositiveButton(this, StringResource.logout, LogoutUser);
                        dialog.AddNegativeButton(this, StringResource.cancel);
                        dialog.Show();
                    }
                }
            };
        }

        private void SeeWhatsNewClick()
        {
            TransitionHelper.StartActivity<OnboardingActivity>(this);
        }

        /// <summary>
        /// Tracks the logout event before calling LogUserOut.
        /// </summary>
        private void LogoutUser()
        {
            Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.More.LogoutEvent);
            LogUserOut(this);
        }

        /// <summary>
        /// Factory for the ticker's child views. Each view fills the switcher, is centred
        /// vertically and holds the all-up-to-date text until DisplayNotifications sets a message.
        /// </summary>
        public View MakeView()
        {
            var t = new TextView(this);
            t.Gravity = GravityFlags.CenterVertical;
            t.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            FontHelper.SetStyle(this, t, StringResource.your_all_up_to_date, FontSizeType.SpChange2, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            return t;
        }

        /// <summary>
        /// Chooses the optional fourth home card. With proof of postage enabled it adds that card
        /// without any request; with delivery preferences disabled it adds nothing. Otherwise it
        /// calls the service: a 500 response containing E0000 gives a set-preferences card, and any
        /// other non-null response gives a view-preferences card. RemoveExistingHomeCard runs first
        /// in each branch, so the calls from OnCreate and every OnResume keep one such card. The
        /// finally block also runs on the early returns.
        /// </summary>
        private async Task GetDeliveryPreferences()
        {
            try
            {
                if (LorviTraGeneralSettingsManager.Instance.ShowProofOfPostageOptionOnHomeScreen)
                {
                    RemoveExistingHomeCard();
                    verticalCards.Add(new HomeCard
                    {
                        Title = StringResource.get_proof_of_,
                        Description = StringResource.tell_us_when_youve_,
                        CardIconId = Resource.Drawable.icon_proofofpost,
                        Highlighted = false,
                        IsRedelivery = true
                    });

                    // Update hands the list to the adapter and NotifyDataSetChanged redraws it.
                    verticalAdapter?.Update(verticalCards);
                    verticalAdapter?.NotifyDataSetChanged();
                    return;
                }

                if (!LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption)
                {
                    return;
                }

                deliveryPreferenceService = new DeliveryPreferenceService(HelperGeneral.HttpClientHelper.Instance,
                    BaseHelper.CreateHttpHelperModel(null, null), 30);

                var response = await deliveryPreferenceService.GetDeliveryPreferenceAsync();
                if (response != null)
                {
                    RemoveExistingHomeCard();

                    // E0000 is looked for only in a 500 response, ignoring case.
                    if (response.HttpStatusCodeInt == 500 && response != null &&
                        response.ResponseContent?.IndexOf("E0000",
                            StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        verticalCards.Add(new HomeCard
                        {
                            Title = StringResource.set_delivery_preferences_title,
                            Description = StringResource.to_help_us_deliver_your_items,
                            CardIconId = Resource.Drawable.icon_delivery_pref,
                            Highlighted = false,
                            IsRedelivery = true
                        });

                        verticalAdapter?.Update(verticalCards);
                        verticalAdapter?.NotifyDataSetChanged();
                    }
                    else
                    {
                        verticalCards.Add(new HomeCard
                        {
                            Title = StringResource.view_delivery_preferences_title,
                            Description = StringResource.to_help_us_deliver_your_items,
                            CardIconId = Resource.Drawable.icon_delivery_pref,
                            Highlighted = false,
                            IsRedelivery = true
                        });

                        verticalAdapter?.Update(verticalCards);
                        verticalAdapter?.NotifyDataSetChanged();
                    }
                }
            }
            catch (UnauthorisedException ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex);
            }
            finally
            {
                // Marks the delivery-preferences step done on every path, including a null
                // response.
                _hasDeliveryPreferencesFinished = true;
                CheckIfReadyToRenderImageOverlays();
            }
        }

        /// <summary>
        /// Removes the first card whose title matches any of the three fourth-card titles, so the
        /// next card can be added without a duplicate. With no match, neither the list nor the
        /// adapter is touched.
        /// </summary>
        private void RemoveExistingHomeCard()
        {
            var existingCard = verticalCards.FirstOrDefault(card =>
                card.Title == StringResource.set_delivery_preferences_title ||
                card.Title == StringResource.view_delivery_preferences_title ||
                card.Title == StringResource.get_proof_of_);

            if (existingCard != null)
            {
                verticalCards.Remove(existingCard);
                verticalAdapter?.Update(verticalCards);
                verticalAdapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Only the position decides the action; the title argument is ignored.
        /// </summary>
        void IGenericListAdapter.RowClicked(int position, string title)
        {
            MessageRowSelection(position);
        }

        /// <summary>
        /// Starts a tracking request only for reference numbers that pass validation. The protected
        /// journey is used only when the edge-server setting is enabled and the user is anonymous.
        /// </summary>
        private async Task GetPendingItemEvent(TrackConnectionManager connectionManager, VisitedMailPieces item)
        {
            if (Library.SelveTor.Portable.Utils.TrackingHelper.ValidateReferenceNumber(item.MailPieceId).IsValid)
            {
                await connectionManager.StartTrackingRequestAsync(item.MailPieceId, protectedJourney: Library.SelveTor.Shared.Encryption.CyberSecurityEdgeServerSetting.IsEnabled
                                          && LoginTokenHelper.IsAnonymousUser);
            }
        }

        /// <summary>
        /// Opens the screen a link points to, passing the link's TrackingId under the extra key
        /// that screen is given here. DeliveryPreferences and EPop pass no id. DownloadApp and any
        /// other type open nothing.
        /// </summary>
        private void StartActivityFromLink(AppLinkReferenceData referenceData)
        {
            switch (referenceData.ActivityType)
            {
                case ActivityType.TrackItemActivity:
                    var intent = new Intent(this, typeof(TrackAnItemActivity));
                    intent.PutExtra("tracking_number", referenceData.TrackingId);
                    TransitionHelper.StartActivity(this, intent, FooterViewType.Nothing, TransitionAnimationType.None);
                    break;

                case ActivityType.ProofOfPosting:
                    var proofOfPostageIntent = new Intent(this, typeof(ProofOfPostageLandingPageActivity));
                    proofOfPostageIntent.PutExtra("deferred_link_epop_reference_number_key", referenceData.TrackingId);
                    TransitionHelper.StartActivity(this, proofOfPostageIntent, FooterViewType.Nothing, TransitionAnimationType.None);
                    break;

                case ActivityType.ConsumerCollection:
                    var consumerCollectionIntent = new Intent(this, typeof(ViewCollectionsHybridActivity));
                    consumerCollectionIntent.PutExtra("collection_id", referenceData.TrackingId);
                    TransitionHelper.StartActivity(this, consumerCollectionIntent, FooterViewType.Nothing, TransitionAnimationType.None);
                    break;

                case ActivityType.DeliveryPreferences:
                    var deliveryPreferencesIntent = new Intent(this, typeof(MyAccountAddressActivity));
                    TransitionHelper.StartActivity(this, deliveryPreferencesIntent, FooterViewType.MyAccount, TransitionAnimationType.None);
                    break;

                case ActivityType.EPop:
                    var ePintent = new Intent(this, typeof(ProofOfPostageLandingPageActivity));
                    TransitionHelper.StartActivity(this, ePintent, FooterViewType.Nothing, TransitionAnimationType.None);
                    break;
                case ActivityType.DownloadApp:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on every carousel page change and maps the padded pager position to a dot.
        /// </summary>
        public void PositionChanged(int position)
        {
            try
            {
                if (advertsCollection == null || advertsCollection.Count == 0 || pagecontrol == null)
                {
                    return;
                }

                // This maps a pager position back to a dot index. The real adverts sit at pages
                // 1..n, so with a padded count of 5, page 1 gives 0 and page 3 gives 2; page 0 (the
                // copy of the last advert) gives the last dot and page 4 (the copy of the first)
                // gives 0.
                int realCount = advertsCollection.Count - 2;
                var newPosition = (position - 1 + realCount) % realCount;

                if (newPosition >= advertsCollection.Count)
                {
                    return;
                }

                // The advert at newPosition + 1 is the real page for that dot, never a padding
                // copy.
                var advert = advertsCollection?[newPosition + 1];
                pagecontrol.CurrentPage = newPosition;
                // With accessibility on, the pager jumps from any padding copy to the matching
                // real page without animation, and the advert text is read aloud.
                if (GetSystemService(Context.AccessibilityService) is AccessibilityManager accessibilityManager && accessibilityManager.IsEnabled)
                {
                    viewPager?.SetCurrentItem(newPosition + 1, false);
                    viewPager?.AnnounceForAccessibility(advert?.Text);
                }

                // Tracks the swipe with the advert text and a suffix such as _2 for the third dot.
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.Home.CarouselSwipeEvent(advert?.Text ?? string.Empty, $"_{newPosition}"));
            }
            catch (Java.Lang.Exception exc)
            {
                SentryAnalyticsHelper.TrackException(typeof(HomeMainMenuActivity), exc);
            }
        }

        /// <summary>
        /// Refreshes what can change while the screen is away: the footer, the fourth card, the
        /// local service point, the notification ticker, the push-permission prompt, the message
        /// centre icon and the carousel timer. OnPause undoes the timers and the
        /// NotificationsUpdated subscription.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // The old footer's click handlers are removed before a new footer replaces it, so
            // handlers do not pile up across resumes.
            if (footer != null)
            {
                footer.UnSubscribeClickEvents();
            }
            footer = new SelveTor.Droid.Base.Footer(this, FooterViewType.Nothing);

            // Not awaited, so the card update and its flag finish later, after OnResume has
            // returned.
            GetDeliveryPreferences();

            // Requests the local service point with the stored Redelivery client id. This activity
            // implements the matching callbacks, which fill the panel and set the service point
            // flag.
            var service = new HttpClientRequestLocalCustomerServicePoint(this, BaseHelper.CreateHttpHelperModel(this, new KeyChainHelper().GetKeyChainValue("Redelivery ClientId").Key));
            service.GetLocalCustomerServicePoint();

            // Notifications
            if (NotificationsManager.Instance.CheckedNotifications)
            {
                // Shows notifications already checked at once; later changes arrive through
                // NotificationsUpdated.
                DisplayNotifications();
            }

            // Subscribed on each resume and removed in OnPause and OnDestroy, so one handler is
            // attached at a time.
            NotificationsManager.Instance.NotificationsUpdated += OnNotificationsUpdated;

            // Without the notification permission, the prompt is scheduled when the monthly
            // reminder is due. Otherwise the just-registered state controls it. A value of 1
            // becomes 2 with no prompt. A value of 2 becomes 0 and schedules the prompt, which
            // therefore comes one resume later. A value of 0 does nothing.
            if (!HelperGeneral.PermissionRequestHelper.IsPermissionGranted(this, Android.Manifest.Permission.PostNotifications)) 
            { 
                if (PushNotificationHelper.ShowNotificationReminderMonthInAdvance()) 
                { 
                    NotificationTimer(); 
                } 
                else 
                { 
                    if (PreferencesHelper.GetHasUserJustRegistered() == 1) 
                    { 
                        PreferencesHelper.SetHasUserJustRegistered(2); 
                    } 
                    else if (PreferencesHelper.GetHasUserJustRegistered() == 2) 
                    { 
                        PreferencesHelper.SetHasUserJustRegistered(0); 
                        NotificationTimer(); 
                    } 
                }
            }
            // Chooses the mail icon with or without the alert from the shared new-message flag.
            NewMessageInMessageCenter(ServiceMessageModel.NewMessageInMessageCenter);

            // Recreates the auto-slide timer that OnPause disposed.
            InitiateCarouselAutoSlideTimer();
        }

        /// <summary>
        /// Reloads the postcode title only when userDefaultAddressChanged is set. The flag is
        /// cleared only after a load that does not throw, so an UnauthorisedException leaves it set
        /// for the next start. The finally block still marks the address step done, and this is how
        /// later rounds of the overlay gate can complete.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();

            if(userDefaultAddressChanged)
            {
                try
                {
                    var response = await myAccountService.GetAddressesAsync();

                    if (response?.ResponseBody != null)
                    {
                        postcode = response.ResponseBody?.FirstOrDefault()?.PostCode ?? string.Empty;

                        if (!string.IsNullOrEmpty(postcode))
                        {
                            FontHelper.SetStyle(this, _cspTitle, string.Format(StringResource.nearest_customer_service_, postcode), FontSizeType.Sp, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                            _cspTitle?.SetStringStyleColor(string.Format(StringResource.nearest_customer_service_, postcode), ColorHelper.RedHexD40918, postcode, true, false);
                        }
                        else
                        {
                            FontHelper.SetStyle(this, _cspTitle, string.Format(StringResource.your_customer_service_point_based_on_your_postcode, ""), FontSizeType.Sp, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                        }
                    }
                    else
                    {
                        FontHelper.SetStyle(this, _cspTitle, string.Format(StringResource.your_customer_service_point_based_on_your_postcode, ""), FontSizeType.Sp, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                    }
                    userDefaultAddressChanged = false;
                }
                catch (UnauthorisedException ex)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), ex);
                }
                finally
                {
                    _hasGetAddressFinished = true;
                    CheckIfReadyToRenderImageOverlays();
                }
            }
        }

        /// <summary>
        /// Raised by NotificationsManager, possibly off the main thread; DisplayNotifications moves
        /// the work onto it.
        /// </summary>
        private void OnNotificationsUpdated(object sender, EventArgs e)
        {
            DisplayNotifications();
        }

        /// <summary>
        /// Runs on the main thread. Card 0 gets the unvisited count and is redrawn only when that
        /// count changed. The ticker messages are then rebuilt from the notifications, the hosted
        /// greeting, the hosted ticker messages and the stored first name.
        /// </summary>
        private void DisplayNotifications()
        {
            RunOnMainThread(() =>
            {
                var unvisitedNotificationsCount = NotificationsManager.Instance.UnvisitedCount;
                if (verticalCards != null && verticalCards.Any())
                {
                    if (unvisitedNotificationsCount != verticalCards[0].Notifications)
                    {
                        verticalCards[0].Notifications = unvisitedNotificationsCount;
                        verticalAdapter?.NotifyItemChanged(0);
                    }
                }

                var keyChainHelper = new KeyChainHelper();
                var firstName = keyChainHelper.GetKeyChainValue("UserFirstName").Key;
                notifications = TrackingNotificationHelper.CreateNotifications(NotificationsManager.Instance?.Notifications,
                                                                   RmHostedAppConfigManager.Instance?.HomepageGreeting,
                                                                   RmHostedAppConfigManager.Instance?.HomepageTickerMessages,
                                                                   firstName)?.ToList();
                if (notifications != null && notifications.Any())
                {
                    // Duplicates are removed so the same message is not shown twice in a row of
                    // the rotation.
                    notifications = notifications.Distinct().ToList();

                    // The new list may be shorter than the last, so an index past its end goes
                    // back to 0 before the current message is shown without animation.
                    if (notificationIndex >= notifications.Count)
                    {
                        notificationIndex = 0;
                    }

                    switcher?.SetCurrentText(notifications[notificationIndex]);

                    if (_notificationsRoot?.Visibility == ViewStates.Gone)
                    {
                        _notificationsRoot.Visibility = ViewStates.Visible;
                    }

                    _notificationsRoot?.SetMinimumHeight(multilineSwitcherHeight);

                    // The timer is created once per resume; a later NotificationsUpdated only
                    // replaces the list the existing handler reads.
                    if (customTimer == null)
                    {
                        customTimer = new CustomTimer(5000);
                        customTimer.FinishedEvent += () =>
                        {
                            // Each tick moves one message on, wrapping: with 3 messages the index
                            // goes 0, 1, 2, 0.
                            notificationIndex++;

                            if (notificationIndex >= notifications.Count)
                            {
                                notificationIndex = 0;
                            }

                            // Keeps the row at the tallest height seen, so it does not shrink
                            // between messages of different line counts.
                            if (_notificationsRoot?.Height > multilineSwitcherHeight)
                            {
                                multilineSwitcherHeight = _notificationsRoot.Height;
                                _notificationsRoot?.SetMinimumHeight(multilineSwitcherHeight);
                            }

                            // The timer restarts itself only when there are at least two messages,
                            // so a single message stops the rotation after one tick.
                            if (notifications.Count > 1)
                            {
                                switcher?.SetText(notifications[notificationIndex]);
                                customTimer.StartTimer();
                            }
                        };

                        customTimer.StartTimer();
                    }
                }
            });
        }

        /// <summary>
        /// Repeats OnPause's teardown. The null-conditional calls, and removing handlers that may
        /// be absent, let that work run twice. It also disposes the push-permission timer and
        /// removes the account icon and slide menu handlers added in OnCreate.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            NotificationsManager.Instance.NotificationsUpdated -= OnNotificationsUpdated;
            customTimer?.StopTimer();
            customTimer?.Dispose();
            customTimer = null;
            DisposeCarouselAutoSlideTimer();
            pushNotificationTimer?.Dispose();

            if (accountIcon != null) { accountIcon.Click -= OnAccountIconClicked; }
            if (accountIconLayout != null) { accountIconLayout.Click -= OnAccountIconClicked; }
            if (slideMenuLayout != null) { slideMenuLayout.Touch -= SlideMenuLayout_Touch;}
        }

        /// <summary>
        /// Stops the ticker and the carousel timer and drops the notifications handler while the
        /// screen is hidden; OnResume starts them again. The push-permission timer is left running,
        /// so its prompt can still fire; ShowNotificationDialog checks that the activity is neither
        /// finishing nor destroyed.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            NotificationsManager.Instance.NotificationsUpdated -= OnNotificationsUpdated;
            customTimer?.StopTimer();
            customTimer?.Dispose();
            customTimer = null;
            DisposeCarouselAutoSlideTimer();
        }

        /// <summary>
        /// Handles only the notification request code. A denial stores a reminder one month ahead,
        /// as DateTime ticks in a string, which the maybe-later button later reads back.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == RequestPushNotificationPermission && grantResults != null && grantResults.Length > 0)
            {
                if (grantResults[0] == Android.Content.PM.Permission.Denied)
                {
                    var currentDate = DateTime.Now;
                    currentDate = currentDate.AddMonths(1);
                    PreferencesHelper.SetDeviceNotificationsReminder(currentDate.Ticks.ToString());
                }
            }
        }

        /// <summary>
        /// Maps a vertical card position to its journey. Row 0 starts a tracking request for each
        /// notification whose pending item events were not yet triggered. These calls are not
        /// awaited, so the track screen opens straight away. Row 2 needs a connection; when offline
        /// it offers a retry that calls this method again with the same row. Row 3 checks the same
        /// two settings in the same order as GetDeliveryPreferences, so it opens the screen that
        /// matches the card shown.
        /// </summary>
        private void MessageRowSelection(int position)
        {
            switch (position)
            {
                case 0:
                    var unvistedNotifications = NotificationsManager.Instance.Notifications;
                    var connectionManager = new TrackConnectionManager(this);

                    foreach (var item in unvistedNotifications)
                    {
                        if (!item.HasPendingItemEventsBeenTriggered)
                        {
                            GetPendingItemEvent(connectionManager, item);
                        }
                    }
                    Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.TrackEvent);
                    TransitionHelper.StartActivity<TrackAnItemActivity>(this, thisViewType);
                    break;
                case 1:
                    Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.SendEvent);
                    TransitionHelper.StartActivity<SendAnItemActivity>(this, thisViewType);
                    break;
                case 2:
                    if (NetworkHelper.IsOnline(this))
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.MissedYourDeliveryEvent);
                        TransitionHelper.StartActivity<RedeliveryActivity>(this, thisViewType);
                    }
                    else
                    {
                        var dialog = new TooltipDialog(this, StringResource.oops,
                            StringResource.something_went_wrong_please_check_);
                        dialog.AddPositiveButton(this, StringResource.try_again, () =>
                        {
                            MessageRowSelection(position);
                        });
                        dialog.AddNegativeButton(this, StringResource.cancel);
                        dialog.Show();
                    }

                    break;
                case 3:
                    if (LorviTraGeneralSettingsManager.Instance.ShowProofOfPostageOptionOnHomeScreen)
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.Home.GetProofOfPostingEvent);
                        TransitionHelper.StartActivity<ProofOfPostageLandingPageActivity>(this, thisViewType);
                    }
                    else if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption)
                    {
                        Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.AddressAndDeliveryPreferencesEvent);
                        TransitionHelper.StartActivity<MyAccountAddressActivity>(this, thisViewType);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the push-permission dialog and tracks its view. Get notified asks for the
        /// permission. Maybe later moves the reminder one month ahead only when the stored one has
        /// already passed, so a reminder still in the future is kept. The dialog is shown only
        /// while the activity is neither finishing nor destroyed, because the delayed timer can
        /// fire after the screen has gone.
        /// </summary>
        private void ShowNotificationDialog()
        {
            Library.SelveTor.Shared.Tealium.TealiumHelper.TrackView(Application, TealiumViewType.HomeGetInstantDeliveryNotifications);

            var dialog = new TooltipDialog(this, StringResource.get_instant_delivery_notifications, StringResource.no_spam_only_tracking_notifications_);
            dialog.AddPositiveButton(this, StringResource.get_notified, () =>
            {
                RequestPushNotificationsPermission();
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.HomeGetInstantDeliveryNotifications.GetNotifiedEvent);
            });
            dialog.AddNegativeButton(this, StringResource.maybe_later, () =>
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.HomeGetInstantDeliveryNotifications.MaybeLaterEvent);
                var timer = PreferencesHelper.GetDeviceNotificationsReminder();
                // The stored reminder is parsed back from its DateTime ticks string.
                var reminder = new DateTime(long.Parse(timer));
                var result = DateTime.Compare(DateTime.Now, reminder);
                if (result > 0)
                {
                    var currentDate = DateTime.Now;
                    currentDate = currentDate.AddMonths(1);
                    PreferencesHelper.SetDeviceNotificationsReminder(currentDate.Ticks.ToString());
                }
            });

            if(!this.IsFinishing && !this.IsDestroyed)
            {
                if (dialog != null)
                {
                    dialog.Show();
                }
            }
            else
            {
                SentryAnalyticsHelper.TrackEvent(GetType(),"Activity has destroyed or finished", isPriority: true);
            }
        }

        /// <summary>
        /// Shows the permission dialog after a 3 s delay. Each call replaces the earlier timer, so
        /// only the latest resume's prompt is shown.
        /// </summary>
        private void NotificationTimer()
        {
            pushNotificationTimer?.Dispose();
            pushNotificationTimer = new Timer(3000);
            pushNotificationTimer.Elapsed += OnTimerElasped;
            pushNotificationTimer.Start();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread. The timer is stopped so it fires only once, and
        /// the dialog is posted to the UI thread.
        /// </summary>
        private void OnTimerElasped(object o, EventArgs e)
        {
            ((Timer)o).Stop();
            RunOnUiThread(() =>
            {
                ShowNotificationDialog();
            });
        }

        /// <summary>
        /// The first request on a fresh install goes through the system permission dialog and
        /// clears the first-install flag. Later requests open this package's system notification
        /// settings page instead.
        /// </summary>
        private void RequestPushNotificationsPermission()
        {
            if(PreferencesHelper.GetIsFirstAppInstall()) 
            { 
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.PostNotifications }, RequestPushNotificationPermission);
                PreferencesHelper.SetIsFirstAppInstall(false);
            } 
            else 
            { 
                var intent = new Intent(); 
                intent.SetAction(Android.Provider.Settings.ActionAppNotificationSettings); 
                intent.PutExtra(Android.Provider.Settings.ExtraAppPackage, Android.App.Application.Context.PackageName); 
                StartActivity(intent); 
            }
        }

        public void NewMessageInMessageCenter(bool show)
        {
            // Does nothing when the header icon was not found.
            if (messageCentreIcon != null) messageCentreIcon.SetImageResource(show ? Resource.Drawable.icon_messages_mail_alert : Resource.Drawable.icon_messages_mail);
        }

        /// <summary>
        /// Only warns. When Play services are unavailable it shows the platform's error text for
        /// user-resolvable codes and a fixed message otherwise; nothing else is changed here.
        /// </summary>
        private void IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                var message = GoogleApiAvailability.Instance.IsUserResolvableError(resultCode)
                                      ? GoogleApiAvailability.Instance.GetErrorString(resultCode)
                                      : "Push notifications disabled";

                TooltipDialog.ShowOkDialog(this, "No Google Play Services", message);
            }
        }

        /// <summary>
        /// Shared-preference keys for the last service point shown, read in OnCreate and written in
        /// SetLocalServicePoint, plus the first-tap flag.
        /// </summary>
        private static readonly string KeyLocalCSPOfficeName = "local_customer_service_point_office_name";
        private static readonly string KeyLocalCSPOfficeStatus = "local_customer_service_point_office_status";
        private static readonly string KeyLocalCSPOfficeStatusText = "local_customer_service_point_office_status_text";
        private static readonly string KeyLocalCSPFirstTimeClicked = "local_customer_service_point_first_time_clicked";

        /// <summary>
        /// Shows a fetched service point and caches it so the next OnCreate can show it before the
        /// network answers. All preference edits are applied together at the end.
        /// </summary>
        private void SetLocalServicePoint(CustomerServicePointModel model)
        {
            var editPreferences = PreferenceManager.GetDefaultSharedPreferences(this).Edit();

            // The name is restyled and saved only when it differs from what is on screen.
            if (_tvLocalCspName.Text != model.OfficeDetails.Name)
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_local_csp_name), model.OfficeDetails.Name, Library.SelveTor.Portable.Enums.FontSizeType.SpChange1, Library.SelveTor.Portable.Enums.FontFaceType.Bold, Library.SelveTor.Shared.Helper.ColorHelper.BlackHex2A2A2D);
                editPreferences?.PutString(KeyLocalCSPOfficeName, model.OfficeDetails.Name);
            }

            var officeStatus = LocalCustomerServicePointHelper.GetOfficeStatus(model);
            // The status line is rebuilt and saved when its text differs or whenever Status is
            // true.
            if (_tvLocalCspStatus.Text != officeStatus.StatusText || officeStatus.Status)
            {
                var spanString = GenerateSpannableStringForStatus(officeStatus.StatusText, officeStatus.StatusTimes);

                _tvLocalCspStatus.SetText(spanString, TextView.BufferType.Spannable);
                editPreferences?.PutString(KeyLocalCSPOfficeStatus, officeStatus.StatusText);
                editPreferences?.PutString(KeyLocalCSPOfficeStatusText, officeStatus.StatusTimes);
            }
            
            // Converted for the services-near-you screen; together with localCspLoaded this
            // enables the panel's click.
            localCsp = LocalCustomerServicePointHelper.LocalToServicesNearYouModel(model);

            fl_csp_parent.Visibility = ViewStates.Visible;
            localCspLoaded = true;

            editPreferences?.Apply();
        }

        /// <summary>
        /// Starts the opening-hours request; its callbacks store the result in
        /// HelpOpeningHoursHelper.
        /// </summary>
        private void GetCustomerExperienceCenterOpeningHours()
        {
            var helpService = new HttpClientRequestHelp(this, BaseHelper.CreateHttpHelperModel(this));
            helpService.GetCustomerExperienceWorkingHours();
        }

        /// <summary>
        /// Reads the bundled opening-hours JSON asset, the last fallback when neither the response
        /// nor the saved copy has data; the using block closes the reader.
        /// </summary>
        private HelpOpeningHourResponseModel LoadOpeningHoursFromJson()
        {
            HelpOpeningHourResponseModel helpOpeningHourResponseModel;
            using (StreamReader opening_ = new StreamReader(Assets.Open("json/json_help_ce_opening_hours.json")))
            { 
                helpOpeningHourResponseModel = JsonHelper.Deserialize<HelpOpeningHourResponseModel>(opening_.ReadToEnd());
            }
            return helpOpeningHourResponseModel;
        }

        /// <summary>
        /// Builds the service point status line. The status is bold at the SpChange2 size and
        /// coloured green, red or orange for open now, closed now or closes soon; any other text
        /// keeps the default colour.
        /// </summary>
        private SpannableStringBuilder GenerateSpannableStringForStatus(string statusText, string statusTimes)
        {
            var spannableString = new SpannableStringBuilder(statusText.Trim());
            spannableString.SetSpan(new TypefaceSpan(FontSharedHelper.GetFontTypeFace(Assets, FontFaceType.Bold)), 0, statusText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new AbsoluteSizeSpan((int)FontHelper.GetFontSize(this, FontSizeType.SpChange2)), 0, statusText.Length, SpanTypes.ExclusiveExclusive);

            if (statusText == StringResource.open_now)
            {
                spannableString.SetSpan(new ForegroundColorSpan(ColorHelper.GoGreenContrastHex008A00), 0, statusText.Length, SpanTypes.ExclusiveExclusive);
            }
            else if (statusText == StringResource.closed_now)
            {
                spannableString.SetSpan(new ForegroundColorSpan(ColorHelper.RedHexD40918), 0, statusText.Length, SpanTypes.ExclusiveExclusive);
            }
            else if (statusText == StringResource.closes_soon)
            {
                spannableString.SetSpan(new ForegroundColorSpan(ColorHelper.OrangeHexF19A3E), 0, statusText.Length, SpanTypes.ExclusiveExclusive);
            }

            // The times follow a space in regular black. For an 8-character status and 9-character
            // times the text is 18 long, with bold over 0 to 8 and the regular span over 8 to 18;
            // the +1 counts the space.
            if (!string.IsNullOrEmpty(statusTimes))
            {
                spannableString.Append(" " + statusTimes.Trim());
                var stringTotal = statusText + statusTimes.Trim();
                spannableString.SetSpan(new TypefaceSpan(FontSharedHelper.GetFontTypeFace(Assets, FontFaceType.Regular)), statusText.Length, stringTotal.Length + 1, SpanTypes.ExclusiveExclusive);
                spannableString.SetSpan(new ForegroundColorSpan(ColorHelper.BlackHex2A2A2D), statusText.Length, stringTotal.Length + 1, SpanTypes.ExclusiveExclusive);
            }

            return spannableString;
        }

        /// <summary>
        /// Loads the configured top image only when a URL is set and the frame exists. The frame is
        /// first made non-focusable and non-clickable. The bytes come through the MonkeyCache
        /// wrapper. The bitmap is shown fit-centre only when both the bytes and the decoded bitmap
        /// are non-null.
        /// </summary>
        private async Task SetHomepageTopImage()
        {
            if (!string.IsNullOrWhiteSpace(RmHostedAppConfigManager.Instance?.HomepageTopImageUrl) && _fl_homepage_top_image != null)
            {
                _fl_homepage_top_image.Focusable = false;
                _fl_homepage_top_image.FocusableInTouchMode = false;
                _fl_homepage_top_image.Clickable = false;

                var image = await MonkeyCacheRmHostedAppConfig.GetImage(HttpClientHelper.Instance, int.MaxValue, RmHostedAppConfigManager.Instance?.HomepageTopImageUrl, RmHostedAppImageType.Homepage);

                if (image != null)
                {
                    var imageBitmap = ConvertionHelper.ConvertByteArrayToBitmapScaledByFactor(image);
                    if(imageBitmap != null)
                    {
                        _iv_top.SetScaleType(ImageView.ScaleType.FitCenter);
                        _iv_top.SetImageBitmap(imageBitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Gate for the overlay and top images: it acts only once all three loads have reported.
        /// The flags are cleared before rendering, so each later redraw needs all three set again.
        /// OnResume sets the service point and preference flags, but the address flag is only set
        /// again by OnStart's reload, so a plain resume redraws nothing.
        /// </summary>
        private void CheckIfReadyToRenderImageOverlays()
        {
            if (_hasCspFinished && _hasGetAddressFinished && _hasDeliveryPreferencesFinished)
            {
                _hasGetAddressFinished = false;
                _hasCspFinished = false;
                _hasDeliveryPreferencesFinished = false;
                RenderOverlayImages();
                SetHomepageTopImage();
            }
        }

        /// <summary>
        /// Called when the security provider could not be installed. User-resolvable errors show
        /// the Play services error dialog with request code 5; other errors are ignored.
        /// </summary>
        public void OnProviderInstallFailed(int errorCode, Intent recoveryIntent)
        {
            var googleApiAvailability = GoogleApiAvailability.Instance;
            if (googleApiAvailability.IsUserResolvableError(errorCode))
            {
                // Recoverable error. Show a dialog prompting the user to install/update/enable Google Play services.
                googleApiAvailability.ShowErrorDialogFragment(this, errorCode, 5);
            }
        }

        /// <summary>
        /// Nothing to do once the provider is installed.
        /// </summary>
        public void OnProviderInstalled()
        {
        }

        /// <summary>
        /// Tracking request progress needs no UI on this screen.
        /// </summary>
        void INetworkAndHttpClient<TrackingEventsApiModel>.StartedNetwork()
        {
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.FinishedNetwork()
        {
        }

        /// <summary>
        /// A null model leaves the panel as it was; either way the service point step is marked
        /// done.
        /// </summary>
        void INetworkAndHttpClient<CustomerServicePointModel>.Success(CustomerServicePointModel model)
        {
            if (model != null)
            {
                SetLocalServicePoint(model);
            }
            _hasCspFinished = true;
            CheckIfReadyToRenderImageOverlays();
        }

        /// <summary>
        /// Marks the step done; the panel is hidden only when the device is offline, so an online
        /// failure leaves it as it was.
        /// </summary>
        void INetworkAndHttpClient<CustomerServicePointModel>.FailedNetwork(NetworkError model)
        {
            _hasCspFinished = true;
            CheckIfReadyToRenderImageOverlays();
            if (!NetworkHelper.IsOnline(this))
            {
                fl_csp_parent.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Logs the unauthorised response and still marks the step done, so the overlay gate is not
        /// held back.
        /// </summary>
        void INetworkAndHttpClient<CustomerServicePointModel>.UnauthorisedRequest(string responseString)
        {
            SentryAnalyticsHelper.TrackEventUnauthorised(GetType());
            _hasCspFinished = true;
            CheckIfReadyToRenderImageOverlays();
        }

        /// <summary>
        /// Chooses the opening hours. A received model is saved as JSON in preferences when it
        /// serialises to a non-empty string. A null model falls back first to the saved JSON and
        /// then to the bundled asset. The chosen result becomes the shared HelpOpeningHourInstance.
        /// </summary>
        void INetworkAndHttpClient<HelpOpeningHourResponseModel>.Success(HelpOpeningHourResponseModel model)
        {
            HelpOpeningHourResponseModel helpOpeningHourResponseModel;
            if (model == null)
            {
                helpOpeningHourResponseModel = JsonHelper.Deserialize<HelpOpeningHourResponseModel>(PreferencesHelper.GetHelpOpeningHours(this));
                if (helpOpeningHourResponseModel == null)
                {
                    helpOpeningHourResponseModel = LoadOpeningHoursFromJson();
                }
            }
            else
            {
                helpOpeningHourResponseModel = model;
                var value = JsonHelper.Serialize(helpOpeningHourResponseModel);
                if (!string.IsNullOrEmpty(value))
                {
                    PreferencesHelper.SetHelpOpeningHours(this, value);
                }
            }
            HelpOpeningHoursHelper.HelpOpeningHourInstance = helpOpeningHourResponseModel;
        }

        /// <summary>
        /// Only logged; HelpOpeningHourInstance keeps whatever it already held.
        /// </summary>
        void INetworkAndHttpClient<HelpOpeningHourResponseModel>.UnauthorisedRequest(string responseString)
        {
            SentryAnalyticsHelper.TrackEventUnauthorised(GetType());
        }

        /// <summary>
        /// Records, by mail piece id, that pending item events were triggered; MessageRowSelection
        /// skips items whose HasPendingItemEventsBeenTriggered is set.
        /// </summary>
        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model)
        {
            if (model?.MailPieces != null)
            {
                NotificationsManager.Instance.SetHasPendingItemEventsBeenTriggered(model.MailPieces.MailPieceId);
            }
        }

        public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
        {
            //This is a hack, the scroll seems to indermitently block touch events and prevents scrolling on the horizontal cards
            //This stops parent from intercepting the touch event
            if (this.nestedScroll != null && motionEvent.Action == MotionEventActions.Move)
            {
                this.nestedScroll.RequestDisallowInterceptTouchEvent(true);
            }
            // Any touch on the carousel restarts the 8-second auto-slide countdown; returning
            // false leaves the touch to the pager.
            ResetTimer();
            return false;
        }

        /// <summary>
        /// Nothing to do; the scroll parent is handled in OnInterceptTouchEvent.
        /// </summary>
        public void OnRequestDisallowInterceptTouchEvent(bool disallow)
        {
        }

        public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
        {
            //No action
        }

        /// <summary>
        /// Back on the home screen moves the task to the background instead of finishing the
        /// activity, so the app returns to home as it was left.
        /// </summary>
        public override void OnBackClicked()
        {
            MoveTaskToBack(true);
        }

        /// <summary>
        /// Stop then Start restarts the interval from zero; while the timer is null, as when
        /// paused, nothing happens.
        /// </summary>
        void ResetTimer()
        {
            if (this.carouselAutoSlideTimer != null)
            {
                this.carouselAutoSlideTimer.Stop();
                this.carouselAutoSlideTimer.Start();
            }
        }

        /// <summary>
        /// Creates the auto-repeating timer only when none exists and the pager has an adapter.
        /// OnCreate and OnResume both call this, and OnCreate's awaits can let OnResume run first;
        /// the null check keeps it to one timer.
        /// </summary>
        void InitiateCarouselAutoSlideTimer()
        {
            if (this.carouselAutoSlideTimer == null && viewPager != null && viewPager.Adapter != null)
            {
                this.carouselAutoSlideTimer = new System.Timers.Timer(8000);
                this.carouselAutoSlideTimer.AutoReset = true;
                this.carouselAutoSlideTimer.Elapsed += carouselAutoSlideTimer_Elapsed;
                this.carouselAutoSlideTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the pager is moved on the main thread. count includes
        /// the two padding pages. On page 0 it sets page 0; otherwise it moves one page on, so with
        /// 5 pages it goes from page 2 to page 3.
        /// </summary>
        void carouselAutoSlideTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunOnMainThread(() =>
            {
                if (viewPager != null && viewPager.Adapter != null)
                {
                    var count = viewPager.Adapter.ItemCount;

                    if (count == 0)
                    {
                        return;
                    }

                    if (viewPager.CurrentItem % count == 0)
                    {
                        viewPager.SetCurrentItem(0, true);
                    }
                    else
                    {
                        int newPosition = (viewPager.CurrentItem % count) + 1;
                        viewPager.SetCurrentItem(newPosition, true);
                    }
                }
            });
        }

        /// <summary>
        /// Stops, unhooks, disposes and clears the timer; a second call does nothing because the
        /// field is then null.
        /// </summary>
        void DisposeCarouselAutoSlideTimer()
        {
            if (this.carouselAutoSlideTimer != null)
            {
                this.carouselAutoSlideTimer.Stop();
                this.carouselAutoSlideTimer.Elapsed -= carouselAutoSlideTimer_Elapsed;
                this.carouselAutoSlideTimer.Dispose();
                this.carouselAutoSlideTimer = null;
            }
        }

        /// <summary>
        /// Opens the account slide menu from the header icon or its layout.
        /// </summary>
        void OnAccountIconClicked(object sender, EventArgs e)
        {
            if (slideMenuLayout != null)
            {
                slideMenuLayout.OpenLeftSlide();
            }
        }

        /// <summary>
        /// Closes the account slide menu; also used after the manage account and purchase history
        /// rows start their screens.
        /// </summary>
        void OnAccountSlideMenuBackPressed()
        {
            if (slideMenuLayout != null)
            {
                slideMenuLayout.CloseLeftSlide();
            }
        }
    }
}
