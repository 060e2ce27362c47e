/*
 * Builds the signed-out home screen: a horizontal promo carousel with a dot indicator and
 * auto-slide, a vertical list of feature cards, and login, register and settings buttons. The
 * carousel list is padded with a copy of the last card in front and a copy of the first card
 * behind, so adapter positions run 0..n+1 while the dots use 0..n-1, and PositionChanged converts
 * between them. An eight-second timer advances the pager. It is created in OnCreate and OnResume,
 * torn down in OnPause and OnDestroy, and restarted whenever the carousel is touched. Taps on the
 * feature cards are routed by list index to the tracking, redelivery or stamps screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.ViewPager2.Widget;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Content.PM;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.Activities;
using SelveTor.Droid.RecycleView.Helper;
using Android.Views.Accessibility;
using SelveTor.Droid.CustomWidgets;
using Android.Views;
using Library.SelveTor.Shared.Models;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.SharedResources;
using AndroidX.Core.Widget;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.JourneyLogin;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.JourneyRedelivery.Inflight;

namespace SelveTor.Droid.JourneyAnonymous
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
	public class GuestMainMenuActivity : ConsentManagerActivity, IGenericListAdapter, IGuestMainMenu, RecyclerView.IOnItemTouchListener
	{
		/// <summary>
		/// Feature cards for the vertical list; their order must match the indices handled in
		/// IGenericListAdapter.RowClicked.
		/// </summary>
		private List<HomeCard> verticalCards;
		/// <summary>
		/// The unpadded carousel cards; their count is the number of dots.
		/// </summary>
		Library.SelveTor.Shared.Models.OnboardingModel[] carouselCards;
		PageControl pagecontrol;
		ViewPager2 viewPager;
		ButtonPrimary btn_login;
		ButtonSecondary btn_register;
		NestedScrollView _nestedScroll;
		private GuestMainMenuActivityCardViewAdapter _verticalAdapter;
		System.Timers.Timer carouselAutoSlideTimer;
		/// <summary>
		/// Padded list of carouselCards.Length + 2 entries that backs the pager adapter;
		/// PositionChanged reads card titles from it at dot index + 1.
		/// </summary>
		private List<OnboardingModel> advertsCollection;

		protected override bool AutoDisplayConsentManager => false;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Anon_PromoPage;

        protected override InformationMessagePageIds PageId => InformationMessagePageIds.Onboarding;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.GuestMainMenuActivityLayout);

			FindViewById<FrameLayout>(Resource.Id.clearoverlay).Visibility = ViewStates.Gone;
			FindViewById<LinearLayout>(Resource.Id.ll_modal).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
			FindViewById<ImageView>(Resource.Id.logo).SetImageResource(Resource.Drawable.icon_logo_large);
			ImageView settings = FindViewById<ImageView>(Resource.Id.btn_settings_dashboard);
			settings.SetImageResource(Resource.Drawable.theme_settings_onboard);
			settings.Click += Settings;
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_login_rm_account), StringResource.log_in_to_access_, FontSizeType.Body18, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

			btn_login = FindViewById<ButtonPrimary>(Resource.Id.btn_login);
			btn_login.Text = StringResource.log_in;
			btn_login.Click += Login;
			btn_register = FindViewById<ButtonSecondary>(Resource.Id.btn_register);
			btn_register.Text = StringResource.register;
			btn_register.Click += Register;

			var data = new GuestDataClass();
			carouselCards = data.data;

			// Insert in front and behind the list of items
			// Add first item to the end of the list
			// Add the last item to the beginning of the list
			// This will create an infinite scroll effect
			advertsCollection = new List<OnboardingModel>();
			// With cards A B C D the list becomes D A B C D A, six entries. An empty card array
			// would make the index reads below throw.
			advertsCollection.AddRange(carouselCards);
			int pages = carouselCards.Length;
			advertsCollection.Add(carouselCards[0]);
			advertsCollection.Insert(0, carouselCards[pages - 1]);
			viewPager = FindViewById<ViewPager2>(Resource.Id.pager);
			viewPager.Orientation = ViewPager2.OrientationHorizontal;
            viewPager.OffscreenPageLimit = 1;

            var pageAdapter = new GuestMenuHorizontalCardViewAdapter(advertsCollection, this, this);
			// Set the adapter to the ViewPager
			viewPager.Adapter = pageAdapter;

			// Set pagetransformer & itemdecoration
			viewPager.SetPageTransformer(new CarouselPageTransformer(Resource.Dimension.card_h_padding, Resource.Dimension.card_h_padding));
			viewPager.SetClipToPadding(false);
			viewPager.AddItemDecoration(new CarouselItemDecorator(Resource.Dimension.item_decorator_padding));

			//Set Current to first item for carousel seamless pagination
			viewPager.SetCurrentItem(1, false);
			// Each page change goes to PositionChanged, which moves the dot, handles accessibility
			// and sends the swipe analytics event.
			viewPager.RegisterOnPageChangeCallback(new CarouselOnCardPositionChangeCallback((position) =>
			{
				PositionChanged(position);
			}));

			_nestedScroll = FindViewById<NestedScrollView>(Resource.Id.nestedScroll);
			_nestedScroll?.SetOnScrollChangeListener(new ScrollListener(this));
			// ViewPager2 keeps its pages in an internal RecyclerView as its first child, and the
			// listeners are attached to that view. If it is not present yet, no scroll or touch
			// listener is added.
			if (viewPager.ChildCount > 0)
			{
				if (viewPager.GetChildAt(0) is RecyclerView recyclerView)
				{
					recyclerView.AddOnScrollListener(new HelperGeneral.GuestCarouselOnScrollListener(advertsCollection));
					recyclerView.AddOnItemTouchListener(this);
				}
			}

			pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
			// Only the real cards get dots, not the two padding copies.
			pagecontrol.Pages = carouselCards.Count();
			pagecontrol.PageIndicatorTintColor = ColorHelper.RMGreyHexDADADA;
			pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.RedHexD40918;
			pagecontrol.CurrentPage = 0;

            verticalCards = new List<HomeCard>()
			{
                new HomeCard()
				{
					Title = StringResource.track,
					Description = StringResource.all_your_items,
					CardIconId = Resource.Drawable.icon_track_path,
					Highlighted = true,
				},
				new HomeCard()
				{
					Title = StringResource.missed_your_delivery,
					Description = StringResource.book_a_redelivery_to_fit_,
					CardIconId = Resource.Drawable.icon_card_redelivery,
					Highlighted = true,
				},
				new HomeCard()
				{
					Title = StringResource.stamps,
					Description = StringResource.scan_and_more,
					Highlighted = true,
					CardIconId = Resource.Drawable.icon_stamps,
					IsStampsCard = true
				}
			}.Where(x => x != null).ToList();
			var cardsRecyclerView = FindViewById<RecyclerView>(Resource.Id.onboardingCards);
			cardsRecyclerView.NestedScrollingEnabled = true;
			_verticalAdapter = new GuestMainMenuActivityCardViewAdapter(verticalCards, this);
			var layoutManager = new LinearLayoutManager(this);
			cardsRecyclerView.SetLayoutManager(layoutManager);
			cardsRecyclerView.SetAdapter(_verticalAdapter);

			// The consent manager is not shown automatically here, because
			// AutoDisplayConsentManager is false. It is displayed only when the guest modal is not
			// started instead.
			if (Library.SelveTor.Shared.Helper.OnboardingHelper.ShouldGuestShow(this))
				TransitionHelper.StartActivity<GuestModalActivity>(this);
			else
				DisplayIfNotConsented();
			// Creates the auto-slide timer; the OnResume call that follows finds the field already
			// set and does nothing.
			InitiateCarouselAutoSlideTimer();
		}

		protected override void OnResume()
		{
			base.OnResume();
			InitiateCarouselAutoSlideTimer();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Stopping the timer while paused keeps Elapsed from driving a hidden pager. Because
			// the field is nulled, OnResume builds a new timer.
			DisposeCarouselAutoSlideTimer();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (btn_login != null)
                btn_login.Click -= Login;

            if (btn_register != null)
                btn_register.Click -= Register;

            // Also covers the case where OnPause did not already dispose the timer.
            DisposeCarouselAutoSlideTimer();
        }

		public override void OnBackClicked()
		{
			base.OnBackClicked();

			// Back leaves the guest screen for MainLandingPageActivity through the
			// clear-single-top transition, with the footer hidden.
			TransitionHelper.StartActivityClearSingleTop<MainLandingPageActivity>(this, FooterViewType.Hide);
		}

		public void PositionChanged(int position)
		{
			// Stays 0 when the collection or the dot control is missing. The accessibility jump
			// and the analytics event then use the first real card, at padded index 1.
			int positionOnCurrentArray = 0;
			try
			{
				if (advertsCollection != null && advertsCollection.Count() > 0 && pagecontrol != null)
				{
					// Maps the adapter position to a dot. The padded count is n + 2 and the real
					// cards sit at positions 1..n. With 4 cards, position 0 (copy of D) shows the
					// last dot and position 5 (copy of A) shows the first dot.
					int realCount = advertsCollection.Count() - 2;
					// With 4 cards, position 2 gives (2 - 1 + 4) % 4 = 1, the second dot. Adding
					// realCount before the modulo keeps position 0 from producing -1.
					pagecontrol.CurrentPage = (position - 1 + realCount) % realCount;
					positionOnCurrentArray = pagecontrol.CurrentPage;
				}

				var manager = GetSystemService(AccessibilityService) as AccessibilityManager;
				// With accessibility on, the pager jumps to the real card for the dot rather than
				// a padded copy. That same padded position is used to read the announced title.
				if (manager != null && manager.IsEnabled)
				{
					viewPager?.SetCurrentItem(positionOnCurrentArray + 1, false);
					viewPager?.AnnounceForAccessibility(advertsCollection?[positionOnCurrentArray + 1]?.Title);
				}

                // The event carries the card title, or an empty string when it is missing, plus
                // the dot index as a suffix such as _1. It is sent on every call.
                TealiumHelper.TrackEvent(Application, TealiumViewType.Home.CarouselSwipeEvent(advertsCollection?[positionOnCurrentArray + 1]?.Title ?? "", $"_{positionOnCurrentArray}"));
			}
			catch (Exception ex)
			{
				// Failures are only reported, so a bad position does not escape the page-change
				// callback.
				SentryAnalyticsHelper.TrackException(typeof(GuestMainMenuActivity), ex, nameof(PositionChanged));
			}
		}

		void Register(object sender, EventArgs e)
		{
			TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_PromoPage.GuestRegisterEvent);
			var registerTnCService = new RegisterTnCService(this);
			// What follows registration is decided by RegisterTnCService's terms check.
			registerTnCService.CheckAgreedTnC();
		}

		void Login(object sender, EventArgs e)
		{
			TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_PromoPage.GuestLoginEvent);
			TransitionHelper.StartActivity<LoginActivity>(this);
		}

		void Settings(object sender, EventArgs e)
		{
			TransitionHelper.StartActivity<SettingsActivity>(this, thisViewType);
		}

		void IGenericListAdapter.RowClicked(int position, string title)
		{
			// Indices follow the order of verticalCards: 0 is track, 1 is missed delivery, 2 is
			// stamps. Any other index is ignored, and only the tracking tap sends an analytics
			// event.
			switch (position)
			{
				case 0:
					TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_PromoPage.GuestTrackAnItemEvent);
					TransitionHelper.StartActivity<AnonTrackAnItemActivity>(this, FooterViewType.Track);
					break;
				case 1:
					RedeliveryButtonClick();
					break;
				case 2:
					TransitionHelper.StartActivity<StampsPageActivity>(this, FooterViewType.Stamps);
					break;

			}
		}

		void RedeliveryButtonClick()
		{
			// The first callback does nothing; the second opens RedeliveryQuestion1Activity.
			CheckIfShouldShowLoginRegisterDialog(() => { }, () => TransitionHelper.StartActivity<RedeliveryQuestion1Activity>(this));
		}

		void IGuestMainMenu.RowClicked(int position, string title)
		{
			// The extra key must equal GuestModalActivity.KeyIntentSelectedGuestModalTitle so that
			// the modal opens on the tapped card.
			Intent signUpDialogIntent = new Intent(this, typeof(GuestModalActivity));
			signUpDialogIntent.PutExtra("selected_guest_modal_title", title);
			StartActivity(signUpDialogIntent);
		}

		//touch interception
		public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
		{
			// During a drag, the outer NestedScrollView is told not to take the gesture, so
			// horizontal swipes reach the carousel instead of scrolling the page.
			if (_nestedScroll != null && motionEvent.Action == MotionEventActions.Move)
			{
				_nestedScroll.RequestDisallowInterceptTouchEvent(true);
			}
			// Every touch event on the carousel restarts the countdown, so auto-slide waits a full
			// interval after the last touch.
			ResetTimer();
			// Returning false leaves the event with the RecyclerView, so normal paging still
			// happens.
			return false;
		}

		public void OnRequestDisallowInterceptTouchEvent(bool disallow)
		{

		}

		public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
		{

		}

		// Timer
		void ResetTimer()
		{
			// Stop followed by Start restarts the interval from zero. With no timer, for example
			// while paused, nothing happens.
			if (carouselAutoSlideTimer != null)
			{
				carouselAutoSlideTimer.Stop();
				carouselAutoSlideTimer.Start();
			}
		}

        void InitiateCarouselAutoSlideTimer()
        {
            // The null check stops a second timer being created when both OnCreate and OnResume
            // call this. The adapter check keeps the timer from stepping a pager with no content.
            if (carouselAutoSlideTimer == null && viewPager != null && viewPager.Adapter != null)
            {
                carouselAutoSlideTimer = new System.Timers.Timer(8000);
                // AutoReset makes Elapsed fire every 8000 ms until the timer is stopped.
                carouselAutoSlideTimer.AutoReset = true;
                carouselAutoSlideTimer.Elapsed += carouselAutoSlideTimer_Elapsed;
                carouselAutoSlideTimer.Start();
            }
        }

        void carouselAutoSlideTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the pager is touched only inside
            // RunOnMainThread.
            RunOnMainThread(() =>
            {
                if (viewPager != null && viewPager.Adapter != null)
                {
                    var count = viewPager.Adapter.ItemCount;
                    // CurrentItem is below ItemCount, so the modulo leaves it unchanged. With 4
                    // cards (count 6), item 0 stays at 0 and item 2 animates to 3.
                    if (viewPager.CurrentItem % count == 0)
                    {
                        //reset to start
                        viewPager.SetCurrentItem(0, true);
                    }
                    else
                    {
                        var updatedItem = (viewPager.CurrentItem % count) + 1;
                        viewPager.SetCurrentItem(updatedItem, true);
                    }
                }
            });
        }

        void DisposeCarouselAutoSlideTimer()
        {
            if (carouselAutoSlideTimer != null)
            {
                carouselAutoSlideTimer.Stop();
                // The handler is detached before Dispose and the field is nulled, so a later
                // InitiateCarouselAutoSlideTimer builds a fresh timer.
                carouselAutoSlideTimer.Elapsed -= carouselAutoSlideTimer_Elapsed;
                carouselAutoSlideTimer.Dispose();
                carouselAutoSlideTimer = null;
            }
        }
    }
}
