/*
 * Shows the confirmation screen once a redelivery booking is done, filling every label from the
 * shared RedeliveryModel.Instance and then resetting that model and the inflight progress. All the
 * work happens in the SetContentView override: it tracks the view, reads an optional
 * remaining-usage count from the Intent, styles and fills the views, then changes the layout
 * depending on whether the destination is a post office and whether the user is anonymous. Because
 * the model is reset at the end, every value the screen needs later is either already shown in a
 * view or copied into a field first. The click handlers and OnBackClicked route the user onward
 * according to the same anonymous-user check.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyRedelivery.Inflight;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
	[Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
	public class Redelivery9ConfirmationActivity : RedeliveryDetailBaseActivity
	{
		ButtonSecondary button_redelivery_history;

		ButtonPrimary button_book_another_redelivery;

		/// <summary>
		/// Countdown text for anonymous users; it starts hidden and is shown only in the anonymous
		/// branch.
		/// </summary>
		TextviewPrimary tv_countdown;

		ImageView iv_information;

		/// <summary>
		/// Copied from the model before it is reset, so the directions link can still use the
		/// address after RedeliveryModel.ClearInstance has run.
		/// </summary>
		string RedeliveryAddress;

		/// <summary>
		/// Intent extra key for the number of anonymous bookings left today, read in
		/// SetContentView.
		/// </summary>
		public static string KeyRemainingUsages = "key_remaining_usages";

		private int remainingUsages;

		/// <summary>
		/// Placeholder token added to the end of the dog-awareness text, where SetTextLink puts the
		/// external-link icon.
		/// </summary>
		private const string imageTag = "iTag";

		protected override bool DisplayWarningOnNavigateAway => false;

		/// <summary>
		/// Returns null because SetContentView tracks the confirmation view itself, with a
		/// conversion product taken from the model.
		/// </summary>
		public override TealiumViewType ViewToTrackOnRender => null;

		protected override void SetContentView()
		{
			// This must run before RedeliveryModel.ClearInstance at the end of the method, because
			// the conversion product is built from the booking that was just made.
			TealiumHelper.TrackView(Application, TealiumViewType.Redelivery_Confirmation,
				TealiumViewType.GetRedeliveryConfirmationConversionProduct(RedeliveryModel.Instance));

			SetContentView(Resource.Layout.redelivery_9_confirmation_activity);

			new CustomToolbar(this, StringResource.book_a_redelivery);

			// If the key is missing, remainingUsages keeps its default of 0, and the anonymous
			// branch below treats that as no bookings left.
			if (IntentHelper.ContainsKey(Intent, KeyRemainingUsages))
			{
				this.remainingUsages = Intent.GetIntExtra(KeyRemainingUsages, 0);

				IntentHelper.ClearKey(Intent, KeyRemainingUsages);
			}

			RedeliveryAddress = RedeliveryModel.Instance.RedeliveryAddress;

			var scrollview_primary = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview_primary);
			scrollview_primary.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

			var textview_secondary = FindViewById<TextviewPrimary>(Resource.Id.textview_secondary);
			textview_secondary.SetStyle(this, StringResource.confirmation, FontSizeType.medium, FontFaceType.Bold, ColorHelper.RMGreyHex404044);

			var imageview_secondary = FindViewById<ImageView>(Resource.Id.imageview_secondary);
			imageview_secondary.SetBackgroundResource(Resource.Drawable.background_rounded_pale_grey_8dp_e3e4e5);
			imageview_secondary.SetImageResource(Resource.Drawable.redelivery_successful);
			imageview_secondary.ImportantForAccessibility = ImportantForAccessibility.Yes;
			imageview_secondary.ContentDescription = AccessibilityResource.redelivery_booking_successful;

			var textview_redelivery_reference_no_colon = FindViewById<TextviewPrimary>(Resource.Id.textview_redelivery_reference_no_colon);
			textview_redelivery_reference_no_colon.SetStyle(this, StringResource.redelivery_reference_no_colon, FontSizeType.medium, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

			var textview_caseref = FindViewById<TextviewPrimary>(Resource.Id.textview_caseref);
			textview_caseref.SetStyle(this, RedeliveryModel.Instance.CaseReference, FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
			// TalkBack reads the caseref label, a pause, then the case reference read one number
			// at a time rather than as a single large number.
			FindViewById<LinearLayout>(Resource.Id.layout_redelivery_reference_no).ContentDescription = TalkBackHelper.SuffixTalkbackPause(textview_redelivery_reference_no_colon.Text) + TalkBackHelper.ReadNumbersByOne(RedeliveryModel.Instance.CaseReference);

			var textview_confirmation_sent_to = FindViewById<TextviewPrimary>(Resource.Id.textview_confirmation_sent_to);
			textview_confirmation_sent_to.SetStyle(this, StringResource.confirmation_sent_to, FontSizeType.medium, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

			var textview_email_address = FindViewById<TextviewPrimary>(Resource.Id.textview_email_address);
			textview_email_address.SetStyle(this, RedeliveryModel.Instance.EmailAddress, FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

			FindViewById<LinearLayout>(Resource.Id.layout_confirmation_sent_to).ContentDescription = TalkBackHelper.SuffixTalkbackPause(textview_confirmation_sent_to.Text) + textview_email_address.Text;

			var textview_title_chosen_redelivery_type = FindViewById<TextviewPrimary>(Resource.Id.textview_title_chosen_redelivery_type);
			textview_title_chosen_redelivery_type.SetStyle(this, StringResource.chosen_redelivery_option, FontSizeType.medium, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

			tv_countdown = FindViewById<TextviewPrimary>(Resource.Id.tv_countdown);
			tv_countdown.Visibility = ViewStates.Gone;

			iv_information = FindViewById<ImageView>(Resource.Id.iv_information);
			iv_information.Visibility = ViewStates.Gone;

			var textview_location = FindViewById<TextviewPrimary>(Resource.Id.textview_location);
			// PostOffice selects the local post office text, NearbyAddress selects the nearby
			// address text, and any other where-type falls back to the original address text.
			textview_location.SetStyle(this, RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.PostOffice ? StringResource.local_post_office_r
			: RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.NearbyAddress ? StringResource.a_nearby_address : StringResource.original_address,
			FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

			var textview_title_redelivery_date = FindViewById<TextviewPrimary>(Resource.Id.textview_title_redelivery_date);
			textview_title_redelivery_date.SetStyle(this, StringResource.redelivery_date, FontSizeType.medium, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

			var textview_redelivery_date = FindViewById<TextviewPrimary>(Resource.Id.textview_redelivery_date);
			textview_redelivery_date.SetStyle(this, RedeliveryModel.Instance.DisplayWhenToDeliverDate,
			FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

			FindViewById<LinearLayout>(Resource.Id.layout_redelivery_date).ContentDescription = TalkBackHelper.SuffixTalkbackPause(textview_title_redelivery_date.Text) + textview_redelivery_date.Text;

			var textview_post_office_distance = FindViewById<TextviewPrimary>(Resource.Id.textview_post_office_distance);
			var textview_get_directions = FindViewById<TextviewPrimary>(Resource.Id.textview_get_directions);
			var textview_acceptable_forms_of_id_street = FindViewById<TextviewPrimary>(Resource.Id.textview_acceptable_forms_of_id_street);
			var textview_acceptable_forms_of_id_post_office = FindViewById<TextviewPrimary>(Resource.Id.textview_acceptable_forms_of_id_post_office);
			var textview_selected_redelivery_address = FindViewById<TextviewPrimary>(Resource.Id.textview_selected_redelivery_address);

			textview_selected_redelivery_address.SetStyle(this, RedeliveryModel.Instance.GetRedeliveryAddressDisplay(),
				FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

			// Distance, directions and both ID notes apply only to post-office collection, so for
			// every other where-type all four views are hidden.
			if (RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.PostOffice)
			{
				textview_post_office_distance.SetStyle(this, RedeliveryHelper.GetDistanceFormatted(RedeliveryModel.Instance.PODistance), FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
				textview_post_office_distance.ContentDescription = TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.post_office_distance) + textview_post_office_distance.Text;

				// Tapping the link calls OpenMapDirections, which uses the RedeliveryAddress field
				// rather than the model.
				textview_get_directions.SetTextLink(StringResource.get_directions, ColorHelper.WhiteHexFFFFFF, ColorHelper.WhiteHexFFFFFF, OpenMapDirections, FontSizeType.custom, true, true);
				textview_get_directions.ContentDescription = StringResource.get_directions + AccessibilityResource.link; // That's "Get directions, link"

				textview_acceptable_forms_of_id_street.SetStyle(this, StringResource.if_your_item_is_being_redelivered_, FontSizeType.medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
				textview_acceptable_forms_of_id_post_office.ContentDescription = StringResource.find_out_more_about_acceptable_forms_of_id + AccessibilityResource.link; // That's "Find out more about acceptable forms of ID, link"
				textview_acceptable_forms_of_id_post_office.SetTextLink(StringResource.find_out_more_about_acceptable_forms_of_id, ColorHelper.WhiteHexFFFFFF, ColorHelper.WhiteHexFFFFFF, () => ShowAcceptableFormsOfIdClick(), FontSizeType.medium, true, true);
			}
			else
			{
				textview_post_office_distance.Visibility = ViewStates.Gone;
				textview_get_directions.Visibility = ViewStates.Gone;
				textview_acceptable_forms_of_id_post_office.Visibility = ViewStates.Gone;
				textview_acceptable_forms_of_id_street.Visibility = ViewStates.Gone;
			}

			var textview_dog_awareness_note = FindViewById<TextviewPrimary>(Resource.Id.textview_dog_awareness_note);
			string firstString = StringResource.if_you_have_a_dog_;
			string secondString = StringResource.dog_awareness;
			var hyperlinkDog = HyperlinkHelper.Create(firstString, secondString, () =>
			{
				LinkHelper.OpenUrl(this, UrlStringResource.find_out_more_about_dog_awareness);
			});

			// The visible text is firstString followed by imageTag, with the tag replaced by the
			// external-link icon. The text link and the icon both open the same dog awareness URL.
			textview_dog_awareness_note.SetTextLink($"{firstString}{imageTag}", ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, new[] { hyperlinkDog }, tagForImage: imageTag, imageId: Resource.Drawable.icon_external_link_16, imageAction: () =>
			{
				LinkHelper.OpenUrl(this, UrlStringResource.find_out_more_about_dog_awareness);
			}, fontSize: FontSizeType.medium);

			button_book_another_redelivery = FindViewById<ButtonPrimary>(Resource.Id.button_book_another_redelivery);
			button_book_another_redelivery.Text = StringResource.book_another_redelivery;
			button_book_another_redelivery.Click += ButtonBookAnotherRedeliveryClick;

			button_redelivery_history = FindViewById<ButtonSecondary>(Resource.Id.button_redelivery_history);
			button_redelivery_history.Text = StringResource.redelivery_history;
			button_redelivery_history.Click += ButtonRedeliveryHistoryClick;

			// Anonymous users get no history button but do see the countdown and information icon.
			// With zero bookings left, the book-another button is also hidden.
			if (LoginTokenHelper.IsAnonymousUser)
			{
				button_redelivery_history.Visibility = ViewStates.Gone;

				tv_countdown.Visibility = ViewStates.Visible;

				iv_information.Visibility = ViewStates.Visible;

				if (remainingUsages == 0)
				{
					button_book_another_redelivery.Visibility = ViewStates.Gone;
				}

				string displayMessage = string.Empty;

				// For example, remainingUsages 3 formats with suffix "s" and remainingUsages 1
				// formats with an empty suffix. A count of 0 uses the used-all message with
				// SqlAnonRedeliveryCounter.TotalUsagesPerToken instead.
				if (remainingUsages == 0)
				{
					displayMessage = string.Format(StringResource.you_have_used_all_n_of_your_redelivery_bookings_today_, SqlAnonRedeliveryCounter.TotalUsagesPerToken);
				}
				else
				{
					displayMessage = string.Format(StringResource.n_redelivery_bookings_remaining_today_, remainingUsages, remainingUsages > 1 ? "s" : string.Empty);
				}

				var tvFindOutMore = StringResource.log_in_or_register;

				// The countdown message is followed by the login or register link, which opens the
				// login/register dialog with an empty callback.
				var firstButtonData = HyperlinkHelper.Create(displayMessage, tvFindOutMore, () =>
				{
					ShowLoginRegisterDialog(tvFindOutMore, string.Empty, () => { });
				});
				tv_countdown.SetTextLink(displayMessage, ColorHelper.RMGreyHex4B4D50, ColorHelper.RedHexD40918, firstButtonData, fontSize: FontSizeType.medium);
			}

			// The model is reset only after every view above has read its values from it, so this
			// block must stay last among the model reads. Anything added later that needs booking
			// data must copy it before this point.
			RedeliveryQuestion1Activity.ClearPageData = true;
			RedeliveryModel.ClearInstance();
			RedeliveryInflightProgressModel.Instance.Reset();

			// Only logged-in users may be offered the app review dialog, and only when
			// AppReviewManager says it should be shown.
			if (!LoginTokenHelper.IsAnonymousUser)
			{
				if (AppReviewManager.Instance.ShouldDialogBeShown())
				{
					new EnjoyingOurAppDialog(this, true).Show();
				}
			}
		}

		/// <summary>
		/// Detaches the handlers attached in SetContentView. It expects both button fields to have
		/// been set there.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			button_book_another_redelivery.Click -= ButtonBookAnotherRedeliveryClick;
			button_redelivery_history.Click -= ButtonRedeliveryHistoryClick;
		}

		/// <summary>
		/// Opens map directions to the address saved before the model reset.
		/// </summary>
		void OpenMapDirections()
		{
			MapDirectionsHelper.OpenMapDirections(this, RedeliveryAddress);
		}

		/// <summary>
		/// Opens the external page on ID accepted at a post office. It is attached to the
		/// post-office ID link only in the PostOffice branch.
		/// </summary>
		void ShowAcceptableFormsOfIdClick()
		{
			new ExternalBrowserLink(this, ExternalBrowserLinkType.AcceptableIdAtPostOffice);
		}

		/// <summary>
		/// Back does not return to earlier booking steps, because the model has already been reset.
		/// It records the back press and a Home view, then clears to the guest main menu for
		/// anonymous users or to RedeliveryActivity for logged-in users.
		/// </summary>
		public override void OnBackClicked()
		{
			TealiumHelper.TrackBackButton();

			TealiumHelper.TrackView(Application, TealiumViewType.Home);

			if (LoginTokenHelper.IsAnonymousUser)
			{
				TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this, thisViewType, TransitionAnimationType.None);
			}
			else
			{
				TransitionHelper.StartActivityClearSingleTop<RedeliveryActivity>(this, thisViewType, TransitionAnimationType.None);
			}
		}

		/// <summary>
		/// Builds a tooltip about proof of ID for post-office collection. Its OK button has an
		/// empty action, so the handler only closes the dialog.
		/// </summary>
		void TextviewFindOutMoreClick()
		{
			var dialog = new TooltipDialog(this, StringResource.what_is_acceptable_as_proof_of_id,
							StringResource.to_collect_your_item_from_a_post_office_);
			dialog.AddPositiveButton(this, StringResource.ok, () => { });
			dialog.Show();
		}

		/// <summary>
		/// Anonymous users go through CheckIfShouldShowLoginRegisterDialog, which receives two
		/// callbacks: one clears to the guest main menu and the other starts a new booking at the
		/// first question. Logged-in users go straight to the first question.
		/// </summary>
		void ButtonBookAnotherRedeliveryClick(object sender, System.EventArgs e)
		{
			if (LoginTokenHelper.IsAnonymousUser)
			{
				CheckIfShouldShowLoginRegisterDialog(() =>
				{
					TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this, FooterViewType.None, TransitionAnimationType.None);
				}, () =>
				{
					TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.None, TransitionAnimationType.None);
				});
			}
			else
			{
				TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.None, TransitionAnimationType.None);
			}
		}

		/// <summary>
		/// Opens redelivery history. The button is hidden for anonymous users, so only logged-in
		/// users reach this handler.
		/// </summary>
		void ButtonRedeliveryHistoryClick(object sender, System.EventArgs e)
		{
			TransitionHelper.StartActivityClearSingleTop<RedeliveryHistoryActivity>(this);
		}
	}
}
