/*
 * Lets the user pick a neighbour's address through the postcode finder screen and confirm an
 * email, then checks that address's postcode against the item's postcode before booking. OnCreate
 * builds the screen with the chosen-address and required-fields sections hidden, and starts the
 * finder for a result. OnActivityResult stores the returned address in neighbourAddress and swaps
 * the original-postcode section for the chosen address. The submit handler validates the email and
 * starts the postcode check without awaiting it. Success then either refuses a non-matching
 * address or writes the option details and address to the shared RedeliveryInflightProgressModel
 * singleton and starts the option post.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.AddressFind;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// The "try my neighbour" option: the neighbour's address is found by postcode, checked to be
    /// in the item's postcode area, then submitted with the confirmation email.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class RedeliveryInflightNeighbourActivity : RedeliveryInflightBaseActivity, INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>
    {
        /// <summary>
        /// OnActivityResult accepts an address only when the request code equals this value and the
        /// result is Ok, so results from any other launched screen are ignored.
        /// </summary>
        private const int FindAddressRequestCode = 333;

        /// <summary>
        /// Set only from a finder result that carries an address; Success and the submit handler
        /// both read it, and it stays null until the user has picked an address.
        /// </summary>
        private AddressModel neighbourAddress;
        private MaterialTextInput Email;
        private InputValidator EmailValidator;
        private ScrollviewPrimary scrollview;

        /// <summary>
        /// Anonymous users are tracked under a separate view type from signed-in users.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => LoginTokenHelper.IsAnonymousUser ? TealiumViewType.AnonRedeliveryInflight_TryMyNeighbour : TealiumViewType.RedeliveryInflight_TryMyNeighbour;

        protected override int ContentViewId => Resource.Layout.redelivery_inflight_another_address;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The toolbar title depends on the base activity's isFromBookARedelivery flag.
            new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);
            var progress = RedeliveryInflightProgressModel.Instance;
            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            scrollview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            // The chosen-address section and the required-fields note stay hidden until
            // OnActivityResult receives an address and shows them.
            FindViewById<View>(Resource.Id.ll_new_address).Visibility = ViewStates.Gone;
            FindViewById<View>(Resource.Id.ll_required_fields).Visibility = ViewStates.Gone;

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_header), StringResource.try_my_neighbour, FontSizeType.FS32, FontFaceType.Bold, ColorHelper.BlackHex000000);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_asterisk_1), StringResource.asterisks_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_asterisk_2), StringResource.asterisks_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_required_fields), StringResource.required_fields, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_message_1), StringResource.tell_us_which_neighbour_we_should_try_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_message_2), StringResource.your_chosen_date_is, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_date), RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery(progress.DeliveryDate), FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_find_address), StringResource.for_example_in_most_cases_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_address), StringResource.your_original_postcode, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_address_value), progress.PostCode, FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            var findAddress = FindViewById<ButtonSingleClick>(Resource.Id.btn_find_address);
            findAddress.Text = StringResource.find_address;
            // The finder opens in its populate-address mode with both its toolbar and page titles
            // set to the neighbour wording; its result comes back to OnActivityResult under
            // FindAddressRequestCode.
            findAddress.Click += (s, e) =>
            {
                var intent = new Intent(this, typeof(FindPostcodeAddressActivity));
                intent.PutExtra(FindPostcodeAddressActivity.KeyIsPopulateAddressTool, true);
                intent.PutExtra(FindPostcodeAddressActivity.KeyTitleVisible, true);
                intent.PutExtra(FindPostcodeAddressActivity.KeyToolbarTitle, StringResource.try_my_neighbour);
                intent.PutExtra(FindPostcodeAddressActivity.KeyPageTitle, StringResource.try_my_neighbour);
                TransitionHelper.StartActivityForResult(this, intent, FindAddressRequestCode);
            };

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_body_another_address_confirm_email), LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The stored keychain email and the updated and original notification emails are
            // passed in; the null-conditional chain passes null for either notification email when
            // the options model or its details are missing. Item1 decides whether the field can be
            // edited and Item2 is the suggested text.
            var optionEmail = RedeliveryHelper.GetLastOptionEmail(new KeyChainHelper().GetKeyChainValue("EmailAuth").Key,
                progress.OptionsModel?.MailPieces?.Details?.UpdatedNotificationEmail, progress.OptionsModel?.MailPieces?.Details?.OriginalNotificationEmail);
            Email = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.til_confirm_email), FindViewById<TextInputEditText>(Resource.Id.et_confirm_email));
            EmailValidator = new InputValidator();
            EmailValidator.AddInput(Email, new List<Validator<string>> { new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address) });
            Email.Input.Enabled = optionEmail.Item1;
            // Anonymous users get an empty field to fill in; only signed-in users see the
            // suggested email prefilled.
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                Email.Input.Text = optionEmail.Item2;
            }
            FontHelper.SetEmailEditText(Email.Input);

            var submit = FindViewById<ButtonPrimary>(Resource.Id.button_confirm_and_book);
            submit.Text = StringResource.continue_;
            submit.Click += ButtonSubmitClick;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled finder, another request code or a result with no address all yield null,
            // and the early return leaves the screen and any earlier pick unchanged.
            var address = requestCode == FindAddressRequestCode && resultCode == Result.Ok ? FindPostcodeAddressActivity.GetRetrieveModelFromResult(data) : null;
            if (address == null)
            {
                return;
            }
            // A later pick replaces an earlier one, and the original-postcode section is swapped
            // out for the chosen address.
            neighbourAddress = address;
            FindViewById<View>(Resource.Id.ll_original_address).Visibility = ViewStates.Gone;
            FindViewById<View>(Resource.Id.ll_new_address).Visibility = ViewStates.Visible;
            FindViewById<View>(Resource.Id.ll_required_fields).Visibility = ViewStates.Visible;
            FindViewById<View>(Resource.Id.ll_confirmation).Visibility = ViewStates.Visible;
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.chosen_delivery_address_text), StringResource.your_chosen_delivery_address_is, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.chosen_delivery_address_value), address.Label, FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
        }

        private void ButtonSubmitClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
            // Validate runs before the check so the field shows its own error message; submission
            // needs both the library email check and the regex validator to pass.
            EmailValidator.Validate();
            if (!Utilities.IsValidEmail(Email.Value) || !EmailValidator.IsValid)
            {
                ViewHelper.ScrollToView(scrollview, Email.Input);
                return;
            }
            // Not awaited: the item's postcode and the neighbour's postcode are sent for
            // comparison, and the reply is handled by Success or FailedNetwork below.
            _ = ConnectionManager.StartNeighbourOptionRequestAsync(RedeliveryInflightProgressModel.Instance.PostCode, neighbourAddress.PostalCode);
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.Success(RedeliveryInflightOptionsNeighbourModel model)
        {
            // When Matches is false the user stays on this screen with the current address and can
            // pick another through the finder.
            if (!model.Matches)
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.sorry_this_address_isnt_in_your_postcode_);
                return;
            }
            var progress = RedeliveryInflightProgressModel.Instance;
            // The current time is sent alongside the chosen delivery date, the option type already
            // on the progress model and the confirmed email.
            var details = new RIOptionsPostOptionDetails(DateTime.Now, progress.DeliveryDate, progress.OptionType, Email.Value);
            var address = new RIOptionsPostAddress(neighbourAddress.BuildingName, neighbourAddress.BuildingNumber, neighbourAddress.Line1, neighbourAddress.Line2, neighbourAddress.Line3,
                neighbourAddress.Line4, neighbourAddress.Line5, neighbourAddress.Province, neighbourAddress.City, neighbourAddress.AdminAreaName, neighbourAddress.PostalCode, neighbourAddress.CountryIso2);
            // Label, email, details and address are all stored on the shared progress model before
            // the post starts.
            progress.SetAddressLabel(neighbourAddress.Label);
            progress.SetEmail(Email.Value);
            progress.SetOptionsPostDetails(details);
            progress.SetOptionsPostAddress(address);
            // MailPieceId is passed as null when the options model or its mail pieces are missing.
            _ = StartOptionsPostAsync(progress.OptionsModel?.MailPieces?.MailPieceId, progress.PostCode, details, address, null);
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.FailedNetwork(NetworkError model)
        {
            // The error is recorded for analytics before its title and message are shown to the
            // user.
            TealiumHelper.TrackError(Application, model);
            TooltipDialog.ShowOkDialog(this, model.Title, model.Message);
        }
    }
}
