/*
 * Shows the onboarding cards full screen as a pager that can open on a chosen card. It uses white
 * dots and a Next button that turns into Continue on the last page. The starting card is found by
 * matching the title passed in the intent against the card titles. GuestModalPagerCallback reports
 * scroll positions back through IGuestModalPagerCallback, and UpdatePageControl keeps the dots and
 * the two buttons in step with the page. Unlike the home-screen carousel, this list is not padded,
 * so pager positions and dot indices are the same.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.Activities;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Portable.SharedResources;
using System.Linq;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.JourneyAnonymous
{
	[Activity(Theme = "@style/StatusBarTranslucentTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class GuestModalActivity : ConsentManagerActivity, IGuestModalPagerCallback
	{
		private GuestDataClass carouselData = new GuestDataClass();
		private List<OnboardingModel> carouselDataModel = new List<OnboardingModel>();
		ButtonNoBackground btn_close;
		PageControl pagecontrol;
		ViewPager2 viewpager;
		ButtonPrimaryOnDark btn_continue;
		ButtonSecondaryOnDark btn_next;

		/// <summary>
		/// GuestMainMenuActivity sends this key as the same literal string.
		/// </summary>
		public const string KeyIntentSelectedGuestModalTitle = "selected_guest_modal_title";
		private string selectedGuestModalTitle;
		/// <summary>
		/// Index of the card to open on; it stays 0 when no title was passed or none matches.
		/// </summary>
		private int selectedGuestModalItem = 0;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.GuestModalActivityLayout);

			if (IntentHelper.ContainsKey(Intent, KeyIntentSelectedGuestModalTitle))
			{
				selectedGuestModalTitle = Intent.GetStringExtra(KeyIntentSelectedGuestModalTitle);
				IntentHelper.ClearKey(Intent, KeyIntentSelectedGuestModalTitle);
			}

			btn_close = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
			FontHelper.SetStyle(this, btn_close, StringResource.close, FontSizeType.Body18, stringColor: ColorHelper.RedHexD40918);
			btn_close.Click += Back_Click;

			viewpager = FindViewById<ViewPager2>(Resource.Id.pager);
			viewpager.Orientation = ViewPager2.OrientationHorizontal;

			viewpager.RegisterOnPageChangeCallback(new GuestModalPagerCallback(this));

			carouselDataModel.AddRange(carouselData.data);
			var adapter = new GuestModalAdapter(this.carouselDataModel, this);
			viewpager.Adapter = adapter;

			// A missing or unmatched title leaves item null, and the modal opens on the first
			// card. With duplicate titles the first match wins.
			var item = carouselDataModel.FirstOrDefault(x => x.Title == selectedGuestModalTitle);
			if (item != null)
			{
				// Since item was taken from this same list, IndexOf finds it.
				int index = carouselDataModel.IndexOf(item);
				if (index >= 0)
				{
					selectedGuestModalItem = index;
				}
			}
			viewpager.CurrentItem = selectedGuestModalItem;

			// The scroll listener goes on the pager's internal RecyclerView, and only if that view
			// already exists.
			if (viewpager.ChildCount > 0)
			{
				if (viewpager.GetChildAt(0) is RecyclerView recyclerView)
				{
					recyclerView.AddOnScrollListener(new HelperGeneral.GuestModalCarouselOnScrollListener(this.carouselDataModel));
				}
			}

			pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
			pagecontrol.Pages = this.carouselData.data.Length;
			pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
			pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
			pagecontrol.normal_dot = Resource.Drawable.pager_inactive_white;
			pagecontrol.selected_dot = Resource.Drawable.pager_active_white;
			pagecontrol.CurrentPage = 0;

			btn_continue = FindViewById<ButtonPrimaryOnDark>(Resource.Id.btn_continue);
			btn_continue.Text = StringResource.continue_;
			// Continue starts hidden; UpdatePageControl swaps it with Next on the last page.
			btn_continue.Visibility = ViewStates.Gone;
			btn_continue.Click += StartClick;
			btn_next = FindViewById<ButtonSecondaryOnDark>(Resource.Id.btn_next);
			btn_next.Text = StringResource.next;
			btn_next.Click += NextClick;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Re-applies the current page without animation and syncs the dots and buttons. Page 0
			// is skipped because the starting state already shows the first dot and Next.
			if (viewpager != null && viewpager.CurrentItem != 0)
			{
				viewpager?.SetCurrentItem(viewpager.CurrentItem, false);
				UpdatePageControl(viewpager.CurrentItem);
			}

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (btn_close != null)
				btn_close.Click -= Back_Click;
		}

		private void Back_Click(object sender, System.EventArgs e)
		{
			// Calls the base back handling directly.
			base.OnBackClicked();
		}
		private void StartClick(object sender, System.EventArgs e)
		{
			// On the last page, Continue leaves the modal through OnBackPressed.
			OnBackPressed();
		}

		private void NextClick(object sender, System.EventArgs e)
		{
			if (viewpager != null)
			{
				var nextPageNumber = viewpager.CurrentItem + 1;
				// Pages - 1 is the last valid index. When pagecontrol is null, result is null,
				// HasValue fails and the pager does not move. On the last of 4 pages, next is 4 >
				// 3, so Next does nothing.
				var result = pagecontrol?.Pages - 1;
				if (nextPageNumber <= result.GetValueOrDefault() && result.HasValue)
				{
					viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
				}
			}
		}

		internal void UpdatePageControl(int index)
		{
			pagecontrol.CurrentPage = index;
			// With 4 pages, index 3 shows Continue and hides Next; indices 0 to 2 do the reverse.
			if (index == pagecontrol.Pages - 1)
			{
				btn_continue.Visibility = ViewStates.Visible;
				btn_next.Visibility = ViewStates.Gone;
			}
			else
			{
				btn_continue.Visibility = ViewStates.Gone;
				btn_next.Visibility = ViewStates.Visible;
			}
		}

		void IGuestModalPagerCallback.UpdatePageControl(int position)
		{
			UpdatePageControl(position);
		}
	}
}
