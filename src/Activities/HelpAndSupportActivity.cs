/*
 * Builds the help and support screen as a subclass of a list-of-rows base activity, supplying its
 * title, layout, page id and two row lists, one of FAQ links and one of how-it-works journeys.
 * OnCreate runs CustomiseUI, which fills in the opening-hours status, the contact button, optional
 * opening-hours links and the section headers, and attaches the click handlers. The handlers log
 * analytics events, open browser links, launch other activities, or collapse and expand the two
 * lists. The view fields and show flags are set in CustomiseUI and read by the handlers, so
 * CustomiseUI must have run before any click. OnDestroy detaches those handlers.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneySendAnItem;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
	/// <summary>
	/// The screen is locked to portrait, and the soft keyboard starts hidden and pans the window
	/// instead of resizing it.
	/// </summary>
	[Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
	internal class HelpAndSupportActivity : BaseHelpAndSupportListOfRowsActivity
	{
		/// <summary>
		/// These view fields stay null until CustomiseUI looks them up, and both the click handlers
		/// and OnDestroy dereference them.
		/// </summary>
		private RecyclerView recycleViewFaq;
		private RecyclerView recycleViewHiw;
		private ImageView iv_arrow_faqs;
		private ImageView iv_arrow_hiw;
		/// <summary>
		/// Tracks whether the FAQ list is expanded, and LayoutFaqClick flips it on each tap.
		/// </summary>
		private bool showFaqItems { get; set; } = true;
		/// <summary>
		/// Tracks whether the how-it-works list is expanded, and LayoutHiwClick flips it on each
		/// tap.
		/// </summary>
		private bool showHiwItems { get; set; } = false;
		private RMButtonPrimary btn_primary;
		private LinearLayoutSingleClick linear_layout_faqs;
		private LinearLayoutSingleClick linear_layout_hiw;
		private LinearLayoutSingleClick linear_layout_service_updates;
		/// <summary>
		/// Holds the status text from HelpOpeningHoursHelper, which GetStatusColor maps to a text
		/// colour.
		/// </summary>
		private string customerExperienceCentreStatus = string.Empty;

		/// <summary>
		/// The view type reported to analytics when the screen renders.
		/// </summary>
		public override Library.SelveTor.Portable.Tealium.TealiumViewType ViewToTrackOnRender => Library.SelveTor.Portable.Tealium.TealiumViewType.HelpAndSupport;

		/// <summary>
		/// Static, so one value is shared by every instance of this activity. Each how-it-works row
		/// sets it to true just before navigating, and nothing in this class resets it.
		/// </summary>
		public static bool NavigatedFromTheHelpPage { get; set; }

		/// <summary>
		/// Tells the base class which page's information messages belong to this screen.
		/// </summary>
		protected override InformationMessagePageIds PageId => InformationMessagePageIds.HelpAndSupport;

		/// <summary>
		/// Builds the four FAQ rows. Each row's Action opens a browser intent for its URL resource,
		/// and the first three also record an analytics event before doing so.
		/// </summary>
		protected override List<RecyclerViewRowTitleDescription> GetFaqRowsDefinition()
		{
			// A new list is built on every call, so callers never share row instances.
			var result = new List<RecyclerViewRowTitleDescription>();
			result.AddRange(new List<RecyclerViewRowTitleDescription>
			{
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.my_item_hasnt_arrived_,
					Action = () =>
					{
						TealiumHelper.TrackEvent(Application, TealiumViewType.HelpAndSupport.MyItemHasntArrivedYetEvent);
						var intent = LinkHelper.GetBrowserIntent(Library.SelveTor.Portable.SharedResources.UrlStringResource.faq_my_item_hasn_t_arrived_yet);
						StartActivity(intent);
					},
					RightIconResourceId =  2131231193
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.i_need_help_with_my_redelivery,
					Action = () =>
					{
						TealiumHelper.TrackEvent(Application, TealiumViewType.HelpAndSupport.INeedHelpWithMyRedeliveryEvent);
						var intent = LinkHelper.GetBrowserIntent(Library.SelveTor.Portable.SharedResources.UrlStringResource.faq_I_need_help_with_my_redelivery);
						StartActivity(intent);
					},
					RightIconResourceId = 2131231193
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.how_do_i_submit_a_claim,
					Action = () =>
					{
						TealiumHelper.TrackEvent(Application, TealiumViewType.HelpAndSupport.HowDoISubmitAClaimEvent);
						var intent = LinkHelper.GetBrowserIntent(Library.SelveTor.Portable.SharedResources.UrlStringResource.faq_how_do_I_submit_a_claim);
						StartActivity(intent);
					},
					RightIconResourceId = 2131231193
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.hm_passport_office_,
					Action = () =>
					{
						// Unlike the other FAQ rows, this one opens its link without recording an
						// analytics event.
						var intent = LinkHelper.GetBrowserIntent(Library.SelveTor.Portable.SharedResources.UrlStringResource.faq_hmpo_ukvi_support);
						StartActivity(intent);
					},
					RightIconResourceId = 2131231193
				}
			});

			return result;
		}

		/// <summary>
		/// Builds the six how-it-works rows. Five of them set NavigatedFromTheHelpPage and start a
		/// preview activity, passing thisViewType. The barcoded-stamps row instead starts an
		/// onboarding activity for a result.
		/// </summary>
		protected override List<RecyclerViewRowTitleDescription> GetHiwRowsDefinition()
		{
			var result = new List<RecyclerViewRowTitleDescription>();
			result.AddRange(new List<RecyclerViewRowTitleDescription>
			{
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.track,
					Action = () =>
					{
						// The flag is set before the transition starts, so the flag already holds
						// true by the time the started activity runs.
						NavigatedFromTheHelpPage = true;
						if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.TrackAnItemPreview))
						{
							TransitionHelper.StartActivity<TrackAnItemPreviewActivity>(this, thisViewType);
						}
						else
						{
							TransitionHelper.StartActivity<TrackAnItemPreviewActivity>(this, thisViewType);
						}
					},
					RightIconResourceId = 2131231004
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.send,
					Action = () =>
					{
						NavigatedFromTheHelpPage = true;
						if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.SendAnItemPreview))
						{
							TransitionHelper.StartActivity(this, new Intent(this, typeof(SendAnItemPreviewActivity)), thisViewType);
						}
						else
						{
							TransitionHelper.StartActivity(this, new Intent(this, typeof(SendAnItemPreviewActivity)), thisViewType);
						}
					},
					RightIconResourceId = 2131231004
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.redelivery,
					Action = () =>
					{
						NavigatedFromTheHelpPage = true;
						if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.Redelivery))
						{
							TransitionHelper.StartActivity<Droid.JourneyMyHistory.RedeliveryPreviewActivity>(this, thisViewType);
						}
						else
						{
							TransitionHelper.StartActivity<Droid.JourneyMyHistory.RedeliveryPreviewActivity>(this, thisViewType);
						}
					},
					RightIconResourceId = 2131231004
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.delivery_preferences,
					Action = () =>
					{
						NavigatedFromTheHelpPage = true;
						if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.DeliveryPreferencesPreview))
						{
							TransitionHelper.StartActivity<Droid.JourneyMyAccount.DeliveryPreferencesPreviewActivity>(this, thisViewType);
						}
						else
						{
							TransitionHelper.StartActivity<Droid.JourneyMyAccount.DeliveryPreferencesPreviewActivity>(this, thisViewType);
						}
					},
					RightIconResourceId = 2131231004
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.proof_of_posting,
					Action = () =>
					{
						NavigatedFromTheHelpPage = true;
						if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.ProofOfPosting))
						{
							TransitionHelper.StartActivity<Droid.JourneyMyHistory.ProofOfPostagePreviewActivity>(this, thisViewType);
						}
						else
						{
							TransitionHelper.StartActivity<Droid.JourneyMyHistory.ProofOfPostagePreviewActivity>(this, thisViewType);
						}
					},
					RightIconResourceId = 2131231004
				},
				new RecyclerViewHelpPageItemsTintedRed
				{
					Title = Library.SelveTor.Portable.SharedResources.StringResource.barcoded_stamps,
					Action = () =>
					{
						NavigatedFromTheHelpPage = true;
						var intent = new Intent(this, typeof(Droid.JourneyPennyBlack.PB0OnboardingActivity));
						// Uses request code 800 to start the onboarding activity for a result,
						// with no footer.
						TransitionHelper.StartActivityForResult(this, intent, 800, FooterViewType.None);
					},
					RightIconResourceId = 2131231004
				}
			});

			return result;
		}

		protected override string GetTitle()
		{
			return Library.SelveTor.Portable.SharedResources.StringResource.help_and_support;
		}

		protected override int GetLayoutId()
		{
			return Resource.Layout.help_and_support;
		}

		/// <summary>
		/// Returning true marks this screen as a root page for the base class.
		/// </summary>
		protected override bool IsRootPage()
		{
			return true;
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// CustomiseUI looks up views by id, so it runs only after the base has created the
			// activity and set up its layout.
			base.OnCreate(savedInstanceState);

			CustomiseUI();
		}

		protected override void OnResume()
		{
			base.OnResume();

			// A new Footer of type HelpAndSupport is created on every resume, replacing whatever
			// the base's footer field held before.
			footer = new Footer(this, FooterViewType.HelpAndSupport);

		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removes each handler that CustomiseUI attached, so the views no longer hold
			// references to this activity after it is destroyed.
			btn_primary.Click -= BtnPrimaryClick;
			linear_layout_service_updates.Click -= LayoutServiceUdatesClick;
			linear_layout_faqs.Click -= LayoutFaqClick;
			linear_layout_hiw.Click -= LayoutHiwClick;
		}



		/// <summary>
		/// Fills the static parts of the layout in order: the status header, the live status text
		/// and colour, the opening-hours lines, the contact button, up to two opening-hours links,
		/// the service-updates row, and the two collapsible section headers.
		/// </summary>
		private void CustomiseUI()
		{

			var status_label = FindViewById<TextView>(Resource.Id.status_label);
			FontHelper.SetStyle(this, status_label, "Customer service\nopening hours",
				FontSizeType.f20, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

			// The holiday flag is read once here and reused to choose both the opening-hours lines
			// and the regular-hours link, so both decisions agree.
			bool IsHolidaySeason = HelpOpeningHoursHelper.IsCurrentDateWithinHolidaySeason();

			var status = FindViewById<TextView>(Resource.Id.tv_status);
			// The status string is kept in a field so that GetStatusColor can pick its colour from
			// it.
			customerExperienceCentreStatus = HelpOpeningHoursHelper.GetCustomerExperienceCentreStatus(IsHolidaySeason);
			FontHelper.SetStyle(this, status, customerExperienceCentreStatus,
				FontSizeType.f20, FontFaceType.Medium, GetStatusColor(customerExperienceCentreStatus));

			FindViewById<ImageView>(Resource.Id.iv_status).SetImageResource(2131231103);

			var open_day_1 = FindViewById<TextView>(Resource.Id.tv_open_day_1);

			var open_day_2 = FindViewById<TextView>(Resource.Id.tv_open_day_2);

			string todayOpeningHours;

			// In holiday season the Saturday and Sunday lines are hidden, and the third line shows
			// today's hours. Otherwise the three lines show the normal Saturday, Sunday and
			// weekday hours.
			if (IsHolidaySeason)
			{
				open_day_1.Visibility = ViewStates.Gone;
				open_day_2.Visibility = ViewStates.Gone;
				todayOpeningHours = HelpOpeningHoursHelper.GetTodayOpeningHourString();
			}
			else
			{
				FontHelper.SetStyle(this, open_day_1, HelpOpeningHoursHelper.GetNormaOpeningHourString(Library.SelveTor.Portable.SharedResources.StringResource.saturday),
							FontSizeType.f16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

				FontHelper.SetStyle(this, open_day_2, HelpOpeningHoursHelper.GetNormaOpeningHourString(Library.SelveTor.Portable.SharedResources.StringResource.sunday),
					FontSizeType.f16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

				todayOpeningHours = HelpOpeningHoursHelper.GetNormaOpeningHourString("weekday");
			}


			var open_day_3 = FindViewById<TextView>(Resource.Id.tv_open_day_3);
			FontHelper.SetStyle(this, open_day_3, todayOpeningHours,
							FontSizeType.f16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

			var controls_anchor = FindViewById<LinearLayout>(Resource.Id.linear_layout_controls);

			btn_primary = FindViewById<RMButtonPrimary>(Resource.Id.rm_button_primary);
			btn_primary.Text = Library.SelveTor.Portable.SharedResources.StringResource.contact_us;
			btn_primary.Click += BtnPrimaryClick;

			// The cast to int drops any fractional part of the dimension before it is used as a
			// top margin.
			int margin_top = (int)ResourcesHelper.GetDimension(this, Resource.Dimension.dim_16);

			// This single LayoutParams instance is assigned to both links added below, so each
			// gets full width, wrap-content height and the same top margin.
			var controlsLayoutParams = new LinearLayout.LayoutParams(
			  ViewGroup.LayoutParams.MatchParent,
			  ViewGroup.LayoutParams.WrapContent);

			controlsLayoutParams.SetMargins(0, margin_top, 0, 0);

			// Checked independently of IsHolidaySeason, so zero, one or both links can be added.
			// When both are added, the holiday-hours link comes first.
			if (HelpOpeningHoursHelper.IsCurrentDateWithinDisplayPeriod())
			{

				var controlHoliday = new TextviewPrimary(this);

				// The text is "See ", followed by the holiday title from the helper, followed by
				// the opening_hours_ resource.
				string controlHolidayText = "See " +
					   HelpOpeningHoursHelper.GetHolidayHoursTitleString() + Library.SelveTor.Portable.SharedResources.StringResource.opening_hours_;

				controlHoliday.SetTextLink(
					controlHolidayText,
					ColorHelper.BlackHex2A2A2D,
					ColorHelper.BlackHex2A2A2D,
					() =>
					{
						// Passing true asks the opening-hours screen to show the holiday hours.
						OpeningHoursLinkClicked(true);
					},
					null,
					true,
					true);

				// Appends the link suffix so screen readers announce the text as a link.
				controlHoliday.ContentDescription =
					controlHolidayText + AccessibilityResource.link;

				controlHoliday.LayoutParameters = controlsLayoutParams;

				controls_anchor.AddView(controlHoliday);
			}

			// During the holiday season a second link leads back to the regular hours.
			if (IsHolidaySeason)
			{
				var control = new TextviewPrimary(this);

				string controlText =
					   Library.SelveTor.Portable.SharedResources.StringResource.see_regular_opening_hours;
				// This styles the control with font, size and colour, and the text set here is
				// then replaced by the SetTextLink call below.
				FontHelper.SetStyle(this, control, todayOpeningHours,
										FontSizeType.f14, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

				control.SetTextLink(
					controlText,
					ColorHelper.BlackHex2A2A2D,
					ColorHelper.BlackHex2A2A2D,
					() =>
					{
						// Passing false asks the opening-hours screen to show the regular hours.
						OpeningHoursLinkClicked(false);
					},
					null,
					true,
					true);

				control.ContentDescription =
					controlText + AccessibilityResource.link;

				control.LayoutParameters = controlsLayoutParams;

				controls_anchor.AddView(control);
			}


			linear_layout_service_updates = FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_service_updates);
			// LayoutServiceUdatesClick opens the latest-service-updates page in a browser.
			linear_layout_service_updates.Click += LayoutServiceUdatesClick;

			var title_latest_service_updats = FindViewById<TextView>(Resource.Id.tv_title_latest_service_updates);
			FontHelper.SetStyle(this, title_latest_service_updats, Library.SelveTor.Portable.SharedResources.StringResource.latest_service_updates,
				FontSizeType.f16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

			iv_arrow_faqs = FindViewById<ImageView>(Resource.Id.iv_arrow_faqs);
			// Both section arrows start as chevron_up. Each click handler then swaps the arrow to
			// match its list's new state.
			iv_arrow_faqs.SetImageResource(Resource.Drawable.chevron_up_black);

			recycleViewFaq = FindViewById<RecyclerView>(Resource.Id.recycler_view_faq);
			linear_layout_faqs = FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_faqs);
			linear_layout_faqs.Click += LayoutFaqClick;

			iv_arrow_hiw = FindViewById<ImageView>(Resource.Id.iv_arrow_hiw);
			iv_arrow_hiw.SetImageResource(Resource.Drawable.chevron_up_black);

			recycleViewHiw = FindViewById<RecyclerView>(Resource.Id.recycler_view_hiw);
			linear_layout_hiw = FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_hiw);
			linear_layout_hiw.Click += LayoutHiwClick;

			var title_anchor = FindViewById<TextView>(Resource.Id.tv_title_faq);
			FontHelper.SetStyle(this, title_anchor, Library.SelveTor.Portable.SharedResources.StringResource.faqs,
				FontSizeType.f16, FontFaceType.Medium, ColorHelper.RMGreyHex404044);

			var title_azo_main = FindViewById<TextView>(Resource.Id.tv_title_hiw);
			FontHelper.SetStyle(this, title_azo_main, Library.SelveTor.Portable.SharedResources.StringResource.show_me_how_it_works,
				FontSizeType.f16, FontFaceType.Medium, ColorHelper.RMGreyHex404044);
		}

		/// <summary>
		/// Records the call analytics event before opening the contact-us URL through LinkHelper.
		/// </summary>
		private void BtnPrimaryClick(object sender, EventArgs e)
		{
			TealiumHelper.TrackEvent(Application, TealiumViewType.HelpAndSupport.CallEvent);
			LinkHelper.OpenUrl(this, Library.SelveTor.Portable.SharedResources.UrlStringResource.contact_us);
		}

		private void LayoutServiceUdatesClick(object sender, EventArgs e)
		{
			// Records the analytics event, then opens the latest service updates URL as a browser
			// intent.
			TealiumHelper.TrackEvent(Application, TealiumViewType.HelpAndSupport.LatestServiceUpdatesEvent);
			var intent = LinkHelper.GetBrowserIntent(Library.SelveTor.Portable.SharedResources.UrlStringResource.latest_service_updates);
			StartActivity(intent);
		}

		/// <summary>
		/// Toggles the FAQ list. Starting from showFaqItems true, the first tap hides the list and
		/// shows chevron_down, and a second tap shows the list again with chevron_up.
		/// </summary>
		private void LayoutFaqClick(object sender, EventArgs e)
		{
			if (showFaqItems)
			{
				recycleViewFaq.Visibility = ViewStates.Gone;
				showFaqItems = false;
				iv_arrow_faqs.SetImageResource(Resource.Drawable.chevron_down_black);
			}
			else
			{
				recycleViewFaq.Visibility = ViewStates.Visible;
				showFaqItems = true;
				iv_arrow_faqs.SetImageResource(Resource.Drawable.chevron_up_black);
			}
		}

		/// <summary>
		/// Toggles the how-it-works list the same way, driven by showHiwItems.
		/// </summary>
		private void LayoutHiwClick(object sender, EventArgs e)
		{
			if (showHiwItems)
			{
				recycleViewHiw.Visibility = ViewStates.Gone;
				showHiwItems = false;
				iv_arrow_hiw.SetImageResource(Resource.Drawable.chevron_down_black);
			}
			else
			{
				recycleViewHiw.Visibility = ViewStates.Visible;
				showHiwItems = true;
				iv_arrow_hiw.SetImageResource(Resource.Drawable.chevron_up_black);
			}
		}

		/// <summary>
		/// Maps the status string to a colour by exact equality against three resource strings:
		/// open is green, closed is red and closes-soon is orange. Any other value, including an
		/// empty string, stays the default black.
		/// </summary>
		private Color GetStatusColor(string status)
		{
			Color result = ColorHelper.BlackHex2A2A2D;
			if (status == Library.SelveTor.Portable.SharedResources.StringResource.open_now)
			{
				result = ColorHelper.GoGreenHex62A531;
			}
			else if (status == Library.SelveTor.Portable.SharedResources.StringResource.closed_now)
			{
				result = ColorHelper.RedHexD40918;
			}
			else if (status == Library.SelveTor.Portable.SharedResources.StringResource.closes_soon)
			{
				result = ColorHelper.OrangeHexF19A3E;
			}
			return result;
		}

		private void OpeningHoursLinkClicked(bool isHolidayHours)
		{
			// Opens the opening-hours screen, telling it through a boolean extra whether to show
			// holiday or regular hours. It slides up without a footer.
			var intent = new Intent(this, typeof(HelpOpeningHoursActivity));
			intent.PutExtra(HelpOpeningHoursActivity.KeyIsHolidayHours, isHolidayHours);
			TransitionHelper.StartActivity(this, intent, FooterViewType.None, TransitionAnimationType.SlideUpDown);
		}
	}
}
