/*
 * Confirms redelivery of an item to its original address and collects the email for delivery
 * notifications. OnCreate must run first: it copies the option type, date, reference number,
 * postcode, emails and address from the shared RedeliveryInflightProgressModel singleton into
 * fields, fills the labels and wires every handler. Edits to the email field toggle the submit
 * button, and touching the scroll view or pressing Done or Next hides the keyboard. A valid submit
 * builds the option details and address, stores them back in the progress model and passes them to
 * the base class's StartOptionsPostAsync.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
/// <summary>
/// The keyboard starts hidden and the window pans rather than resizes, so the focused email field
/// stays visible when the keyboard opens.
/// </summary>
[Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
	public class RedeliveryInflightDeliverToMyAddressActivity : RedeliveryInflightBaseActivity
	{
		private string helpText;
		private string postcode;
		private string optionType;
		private string referenceNumber;
		private string updateNotificationEmail;
		private string originalNotificationEmail;
		private DateTime chosenDate;
		private InflightAddress originalAddress;

		private ScrollviewPrimary scrollview;
		private LinearLayout ll_root_my_address;
		private Button button_submit;
		/// <summary>
		/// Stays at the enum's default value when the option type ends with neither recognised
		/// suffix, and that value is what GetHelpText then receives.
		/// </summary>
		private RedeliveryOptionSuffixType suffixType;
		private InputValidator EmailValidator;

		/// <summary>
		/// Picks the analytics view by journey group first, then by whether the user is anonymous.
		/// For example, a signed-in user in the inflight group gets
		/// RedeliveryInflight_DeliverToMyAddress.
		/// </summary>
		public override TealiumViewType ViewToTrackOnRender
		{
			get
			{
				if (RedeliveryInflightProgressModel.Instance.IsRedeliveryOrAdvancedDeliveryGroup)
				{
					if (!LoginTokenHelper.IsAnonymousUser)
						return TealiumViewType.RedeliveryInflight_BookARedelivery;
					else
						return TealiumViewType.AnonRedeliveryInflight_BookARedelivery;
				}
				else if (RedeliveryInflightProgressModel.Instance.IsInflightGroup)
				{
					if (!LoginTokenHelper.IsAnonymousUser)
						return TealiumViewType.RedeliveryInflight_DeliverToMyAddress;
					else
						return TealiumViewType.AnonRedeliveryInflight_DeliverToMyAddress;
				}

				// Reached only when the progress model is in neither group, so no view type is
				// given.
				return null;
			}
		}

		protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_deliver_to_my_address;
		
		public MaterialTextInput Email { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// isFromBookARedelivery comes from the base activity and decides the toolbar title,
			// page title and footer throughout this class.
			new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);
			string optionTypeFromPage = RedeliveryInflightProgressModel.Instance.OptionType;
			// The suffix is matched case-insensitively at the end of the option type. An option
			// type ending in "backdoorporch" therefore selects BackDoorPorch.
			if (optionTypeFromPage.EndsWith(RedeliveryOptionSuffixType.DrivewayOutOfSight.ToString(), StringComparison.OrdinalIgnoreCase))
				suffixType = RedeliveryOptionSuffixType.DrivewayOutOfSight;
			if (optionTypeFromPage.EndsWith(RedeliveryOptionSuffixType.BackDoorPorch.ToString(), StringComparison.OrdinalIgnoreCase))
				suffixType = RedeliveryOptionSuffixType.BackDoorPorch;

			helpText = Library.SelveTor.Portable.Utils.RedeliveryHelper.GetHelpText(RedeliveryInflightProgressModel.Instance.OptionsModel, suffixType);
			postcode = RedeliveryInflightProgressModel.Instance.PostCode;
			optionType = optionTypeFromPage;
			// Each null-conditional chain yields null when OptionsModel, MailPieces or Details is
			// missing. The reference number, both emails and the address can therefore all be null
			// from here on.
			referenceNumber = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.MailPieceId;
			chosenDate = RedeliveryInflightProgressModel.Instance.DeliveryDate;
			updateNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.UpdatedNotificationEmail;
			originalNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalNotificationEmail;
			originalAddress = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalAddress;

			scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview_my_address);
			scrollview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
			ll_root_my_address = FindViewById<LinearLayout>(Resource.Id.ll_root_my_address);
			scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview_my_address);
			// Every touch on the scroll view hides the keyboard and clears focus from the email
			// field.
			scrollview.Touch += Scrollview_Touch;

			if (!isFromBookARedelivery)
				FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_deliver_to_my_address_title), StringResource.confirm_change, FontSizeType.Regular, FontFaceType.Bold, ColorHelper.BlackHex000000);
			else
				FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_deliver_to_my_address_title), StringResource.book_a_redelivery, FontSizeType.Regular, FontFaceType.Bold, ColorHelper.BlackHex000000);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.asterisks_my_address), StringResource.asterisks_, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.RedHexD40918);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_asterisks_email_input), StringResource.asterisks_, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.RedHexD40918);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_my_address_required_fields), StringResource.required_fields, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_my_address_help), helpText, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.DarkGreyHex6C6C6C);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_my_address_your_chosen_date_is), StringResource.your_chosen_date_is, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_delivery_date), Library.SelveTor.Portable.Utils.RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery(chosenDate), FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_my_address_delivery_address), StringResource.delivery_address, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
			// A missing original address shows an empty line here, and
			// StartRedeliveryOptionsPostAsync then sends its address fields as null.
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_redelivery_my_address_address), originalAddress != null ? originalAddress.GetAddressFormatted() : "", FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
			FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_confirm_my_email), LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email, FontSizeType.Mediumm, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
			// The result's first item sets whether the email field is editable, and the second is
			// the text prefilled for signed-in users. It is worked out from the "EmailAuth"
			// keychain entry and the updated and original notification emails.
			Tuple<bool, string> lastUsedEmail = Library.SelveTor.Portable.Utils.RedeliveryHelper.GetLastOptionEmail(new KeyChainHelper().GetKeyChainValue("EmailAuth").Key, updateNotificationEmail, originalNotificationEmail);

			Email = new MaterialTextInput(FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.edit_text_email_container), FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.edit_text_email));
			EmailValidator = new InputValidator();
			// The field has only one rule, the registration email regex. ButtonSubmitClick also
			// calls IsValidEmail, so an address must pass both checks.
			EmailValidator.AddInput(Email, new List<Validator<string>>
			{
				new RegexMatchValidator(Library.SelveTor.Portable.Utils.Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address),
			});
			Email.Input.Enabled = lastUsedEmail.Item1;
			// Anonymous users always start with an empty field, even when the helper returned an
			// email.
			if (!LoginTokenHelper.IsAnonymousUser)
			{
			Email.Input.Text = lastUsedEmail.Item2;
			}
			Email.Input.EditorAction += EditorAction;
			Email.PropertyChanged += EditFieldPropertyChanged;
			Email.Input.FocusChange += Email_FocusChange;
			FontHelper.SetEmailEditText(Email.Input);

			button_submit = FindViewById<Button>(Resource.Id.button_confirm_my_address);
			button_submit.Text = StringResource.continue_;
			button_submit.Click += ButtonSubmitClick;
		}
		/// <summary>
		/// The event is tracked only when the field gains focus, so leaving the field records
		/// nothing.
		/// </summary>
		private void Email_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
			if (e.HasFocus)
			{
				if (LoginTokenHelper.IsAnonymousUser)
					TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DeliverToMyAddress.ConfirmYourEmailEvent);
				else
					TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_DeliverToMyAddress.ConfirmYourEmailEvent);
			}
		}

		/// <summary>
		/// The address is built from the original address: positions the code does not fill are
		/// passed as empty strings, and every field is null when there is no original address. The
		/// label, details, address and email are written to the progress model before the post is
		/// awaited.
		/// </summary>
		private async Task StartRedeliveryOptionsPostAsync()
		{
			// The current local time is passed alongside the chosen delivery date, the option type
			// and the email as typed.
			var optionsPostDetails = new Library.SelveTor.Portable.Models.WebService.RIOptionsPostOptionDetails(DateTime.Now, chosenDate, optionType, Email.Value);
			var optionsPostAddress = new Library.SelveTor.Portable.Models.WebService.RIOptionsPostAddress(
				"",
				originalAddress?.BuildingNumber,
				originalAddress?.AddressLine1,
				"", "", "", "",
				originalAddress?.StateOrProvince,
				originalAddress?.PostTown,
				originalAddress?.County,
				originalAddress?.Postcode,
				originalAddress?.Country
				);
			RedeliveryInflightProgressModel.Instance.SetAddressLabel(originalAddress?.GetAddressFormatted());
			RedeliveryInflightProgressModel.Instance.SetOptionsPostDetails(optionsPostDetails);
			RedeliveryInflightProgressModel.Instance.SetOptionsPostAddress(optionsPostAddress);
			RedeliveryInflightProgressModel.Instance.SetEmail(Email.Value);
			// The last two arguments are passed as null on this screen.
			await StartOptionsPostAsync(referenceNumber, postcode, optionsPostDetails, optionsPostAddress, null ,null);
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
		/// Only OutlineEditField senders are handled, and each one switches between error and
		/// default styling. The submit button always follows Email.IsValid, whichever field raised
		/// the event.
		/// </summary>
		void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is OutlineEditField field)
			{
				if (!field.IsValid)
				{
					field.Input.SetErrorMode();
				}
				else
				{
					field.Input.SetDefaultMode();
				}

				button_submit.Enabled = (Email.IsValid);
			}
		}

		void Scrollview_Touch(object sender, View.TouchEventArgs e)
		{
			// Leaving the event unhandled lets the scroll view still scroll on the same touch.
			e.Handled = false;
			ClearFocus();
		}

		private void EditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			// Only Done and Next hide the keyboard; any other IME action is ignored.
			if (e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Next)
			{
				ClearFocus();
			}
		}

		private void ClearFocus()
		{
			KeyboardHelper.DismissKeyboard(this);
			// Focus is cleared on the root layout that contains the email field, which takes focus
			// away from the field.
			ll_root_my_address.ClearFocus();
		}

		private void ButtonSubmitClick(object sender, EventArgs e)
		{
			// The submit event is tracked before validation, so attempts with an invalid email are
			// counted as well.
			if (LoginTokenHelper.IsAnonymousUser)
				TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DeliverToMyAddress.SubmitEvent);
			else
				TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_DeliverToMyAddress.SubmitEvent);

			KeyboardHelper.DismissKeyboard(this);

			// Validate runs first so that the field's error state is refreshed. If either email
			// check fails, the screen scrolls to the input and nothing is posted.
			EmailValidator.Validate();
			if (!Library.SelveTor.Portable.Utils.Utilities.IsValidEmail(Email.Value) || !EmailValidator.IsValid)
			{
				ViewHelper.ScrollToView(scrollview, Email.Input);
			}
			else
			{
				StartRedeliveryOptionsPostAsync();
			}
		}
	}
}
