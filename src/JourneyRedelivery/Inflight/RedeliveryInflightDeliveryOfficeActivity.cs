/*
 * Shows the collect-from-delivery-office screen of the inflight redelivery journey. Its title,
 * button labels and footer depend on whether the user came from book-a-redelivery, and its layout
 * depends on whether the user is anonymous. Anonymous users lose the find-office button and
 * instead see a text with a log in or register link. The continue button records an analytics
 * event, then either starts item tracking or clears the shared redelivery models and reopens the
 * first redelivery question. The find-office button opens the services-near-you screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyRedelivery;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using System;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
/// <summary>
/// The keyboard starts hidden. Both resize and pan are requested for when it opens.
/// </summary>
[Android.App.Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize | SoftInput.AdjustPan)]
	public class RedeliveryInflightDeliveryOfficeActivity : RedeliveryInflightBaseActivity
	{
		private LinearLayout ll_root_delivery_office;

		public override TealiumViewType ViewToTrackOnRender
		{
			get
			{
				return !LoginTokenHelper.IsAnonymousUser
				? TealiumViewType.RedeliveryInflight_CollectFromDeliveryOffice
				: TealiumViewType.AnonRedeliveryInflight_CollectFromDeliveryOffice;
			}
		}

		protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_collect_from_delivery_office;

		/// <summary>
		/// Reused to hold the log in or register text, which only anonymous users are shown.
		/// </summary>
		TextviewPrimary tv_countdown;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			ll_root_delivery_office = FindViewById<LinearLayout>(Resource.Id.ll_root_delivery_office);
			ll_root_delivery_office.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

			tv_countdown = FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_delivery_office_your_item_will);
			// Hidden by default, so signed-in users never see it; the anonymous branch below makes
			// it visible again.
			tv_countdown.Visibility = ViewStates.Gone;

			new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);
			if (!isFromBookARedelivery)
				FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_deliver_to_my_address_title), StringResource.collect_your_parcel, FontSizeType.Regular, FontFaceType.Bold, ColorHelper.BlackHex000000);
			else
				FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_deliver_to_my_address_title), StringResource.book_a_redelivery, FontSizeType.Regular, FontFaceType.Bold, ColorHelper.BlackHex000000);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_delivery_office_to_collect), StringResource.to_collect_your_parcel_from_your_, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

			// Both button labels are set in code, and they do not follow these resource ids.
			var btnContinue = FindViewById<Button>(Resource.Id.button_track_another_item);
			var btnEdit = FindViewById<Button>(Resource.Id.button_go_to_delivery_office);

			if (!isFromBookARedelivery)
			{
				btnContinue.Text = StringResource.track_another_item;
			}
			else
			{
				btnContinue.Text = StringResource.book_another_redelivery;
			}

			if (LoginTokenHelper.IsAnonymousUser)
			{
				btnEdit.Visibility = ViewStates.Gone;
				tv_countdown.Visibility = ViewStates.Visible;

				var text = StringResource.log_in_or_register_to_find_your_;
				var loginText = StringResource.log_in_or_register;
				// The link covers only the log in or register phrase inside the longer text.
				// Tapping it opens the login dialog with an empty message and a callback that does
				// nothing.
				var accountLink = HyperlinkHelper.Create(text, loginText, () =>
				{
					ShowLoginRegisterDialog(StringResource.log_in_or_register, string.Empty, () => { }, false);
				});

				tv_countdown.SetTextLink(
					text,
					ColorHelper.BlackHex2A2A2D,
					ColorHelper.RedHexD40918,
					accountLink);
			}

			// The label and handler are set for every user, including anonymous users, whose
			// button is already hidden.
			btnEdit.Text = StringResource.find_your_nearest_delivery_office;
			btnEdit.Click += ButtonFindDeliveryOfficeCLick;
			btnContinue.Click += ButtonTrackClick;
		}

		protected override void SetGuestFooter()
		{
			if (!isFromBookARedelivery)
			{
				guestFooter = new Base.GuestFooter(this, FooterViewType.TrackAnItemAnonymous);
			}
			else
			{
				guestFooter = new Base.GuestFooter(this, FooterViewType.BookARedeliveryAnon);
			}
		}

		/// <summary>
		/// There are four paths, chosen by anonymous or signed-in and by whether the user came from
		/// book-a-redelivery. Each path records the matching analytics event first.
		/// </summary>
		private void ButtonTrackClick(object sender, EventArgs e)
		{
			if (LoginTokenHelper.IsAnonymousUser)
			{
				TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_CollectFromDeliveryOffice.TrackAnotherItemEvent);
				if (!isFromBookARedelivery)
				{
					TransitionHelper.StartActivity<AnonTrackAnItemActivity>(this, FooterViewType.None);
				}
				else
				{
					// Two actions are passed: the first opens the guest main menu, and the second
					// restarts the redelivery questions.
					CheckIfShouldShowLoginRegisterDialog(() =>
					{
						TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this, FooterViewType.None);
					},
					() =>
					{
						// The flag is set and both shared models are cleared before navigating, so
						// question 1 opens without the previous booking's data.
						RedeliveryQuestion1Activity.ClearPageData = true;
						Library.SelveTor.Portable.Models.WebService.RedeliveryModel.ClearInstance();
						Library.SelveTor.Portable.Models.RedeliveryInflight.RedeliveryInflightProgressModel.Instance.Reset();
						TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.None);
					});

				}
			}
			else
			{
				TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_CollectFromDeliveryOffice.TrackAnotherItemEvent);
				if (!isFromBookARedelivery)
				{
					TransitionHelper.StartActivity<TrackAnItemActivity>(this, FooterViewType.None);
				}
				else
				{
					RedeliveryQuestion1Activity.ClearPageData = true;
					Library.SelveTor.Portable.Models.WebService.RedeliveryModel.ClearInstance();
					Library.SelveTor.Portable.Models.RedeliveryInflight.RedeliveryInflightProgressModel.Instance.Reset();
					TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.None);
				}
			}
		}

		private void ButtonFindDeliveryOfficeCLick(object sender, EventArgs e)
		{
			var intent = new Intent(this, typeof(ServicesNearYouActivity));
			// The book-a-redelivery flag is passed as a boolean under the FilterSubtitle key for
			// the services-near-you screen to read.
			intent.PutExtra(ServicesNearYouActivity.FilterSubtitle, isFromBookARedelivery);
			TransitionHelper.StartActivity(this, intent, FooterViewType.None);
		}
	}
}
