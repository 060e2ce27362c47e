/*
 * Lets the user send an in-flight delivery to a different address. OnCreate copies the postcode,
 * option type, reference, date and notification emails from the shared
 * RedeliveryInflightProgressModel and sets up the views. Find address opens
 * FindPostcodeAddressActivity with request code 333, and OnActivityResult stores the returned
 * address in retrieveModel and swaps the visible panels. Submit needs an address and a valid email
 * before it starts the neighbour check, whose Success handler posts the option only when the
 * response reports a match. The post step writes the address, email and post details back into the
 * progress model before calling StartOptionsPostAsync.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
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
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Color = Android.Graphics.Color;
using Task = System.Threading.Tasks.Task;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, and AdjustPan pans the
    /// window instead of resizing it when the keyboard appears.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class RedeliveryInflightAnotherAddressActivity : RedeliveryInflightBaseActivity, INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>
    {
        #region Fields
        /// <summary>
        /// These values are copied once from the progress model in OnCreate, and the later handlers
        /// use those copies.
        /// </summary>
        string helpText, postcode, optionType, referenceNumber;
        string updateNotificationEmail, originalNotificationEmail;
        /// <summary>
        /// Used both for the date label and as the second date in the post details sent on submit.
        /// </summary>
        DateTime chosenDate;
        /// <summary>
        /// Stays null until a successful find-address result; ButtonSubmitClick stops while it is
        /// null, and the neighbour check and post body read its postcode and address parts.
        /// </summary>
        AddressModel retrieveModel;

        ScrollviewPrimary scrollview;

        ButtonPrimary button_submit;
        public MaterialTextInput Email { get; private set; }
        /// <summary>
        /// Holds one regex rule for Email; ButtonSubmitClick runs it and then checks IsValid.
        /// </summary>
        InputValidator EmailValidator;

        LinearLayout ll_root_another_address,
            ll_confirmation, ll_original_address, ll_new_address;

        LinearLayout ll_required_fields;
        TextviewPrimary tv_required_fields, tv_find_address, tv_address, tv_address_value, text_asterisk_1, tv_message_1;
        ButtonSingleClick btn_find_address;
        #endregion

        /// <summary>
        /// Chosen per user type, for example an anonymous user is tracked as
        /// AnonRedeliveryInflight_DeliverToAnotherAddress_Select.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender =>
            LoginTokenHelper.IsAnonymousUser
            ? TealiumViewType.AnonRedeliveryInflight_DeliverToAnotherAddress_Select
            : TealiumViewType.RedeliveryInflight_DeliverToAnotherAddress_Select;

        #region Lifecycle
        protected override int ContentViewId
        {
            get => Resource.Layout.redelivery_inflight_another_address;
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The inherited isFromBookARedelivery flag picks the toolbar title here, and it also
            // picks the header, the footer and the address-finder extras.
            new CustomToolbar(this, isFromBookARedelivery
                ? StringResource.book_a_redelivery
                : StringResource.change_delivery_option,
                null, null, false, null, false,
                false, false, false, false);


            // The help text comes from the options model for the DeliverToAnotherAddress suffix
            // and is shown in tv_message_1 until an address is chosen.
            helpText = RedeliveryHelper.GetHelpText(RedeliveryInflightProgressModel.Instance.OptionsModel,
                RedeliveryOptionSuffixType.DeliverToAnotherAddress);

            postcode = RedeliveryInflightProgressModel.Instance.PostCode;
            optionType = RedeliveryInflightProgressModel.Instance.OptionType;
            // If OptionsModel or MailPieces is null, the null-conditional chain leaves
            // referenceNumber null, and that null goes to StartOptionsPostAsync unchanged.
            referenceNumber = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.MailPieceId;
            chosenDate = RedeliveryInflightProgressModel.Instance.DeliveryDate;

            // Either email can be null through the same chain; both are passed to
            // GetLastOptionEmail to pick the prefilled value.
            updateNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.UpdatedNotificationEmail;
            originalNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalNotificationEmail;

            ll_root_another_address = FindViewById<LinearLayout>(Resource.Id.ll_root_another_address);
            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            // Touching the scroll area dismisses the keyboard and clears focus from the email
            // field.
            scrollview.Touch += Scrollview_Touch;

            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            scrollview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            ll_original_address = FindViewById<LinearLayout>(Resource.Id.ll_original_address);
            ll_new_address = FindViewById<LinearLayout>(Resource.Id.ll_new_address);
            // The new-address panel stays hidden until OnActivityResult receives an address.
            ll_new_address.Visibility = ViewStates.Gone;

            if (!isFromBookARedelivery)
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_header),
                    StringResource.deliver_to_another_address,
                    FontSizeType.FS32, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }
            else
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_header),
                StringResource.book_a_redelivery,
                FontSizeType.FS32, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }



            ll_required_fields = FindViewById<LinearLayout>(Resource.Id.ll_required_fields);
            // Stays hidden until an address is chosen; OnActivityResult reveals it together with
            // the email confirmation block.
            ll_required_fields.Visibility = ViewStates.Gone;

            text_asterisk_1 = FindViewById<TextviewPrimary>(Resource.Id.text_asterisk_1);
            FontHelper.SetStyle(this, text_asterisk_1, StringResource.asterisks_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RedHexD40918);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_asterisk_2), StringResource.asterisks_,
                FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RedHexD40918);

            tv_required_fields = FindViewById<TextviewPrimary>(Resource.Id.tv_required_fields);
            FontHelper.SetStyle(this, tv_required_fields, StringResource.required_fields, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            tv_message_1 = FindViewById<TextviewPrimary>(Resource.Id.tv_message_1);
            FontHelper.SetStyle(this, tv_message_1, helpText,
                FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_message_2),
                StringResource.your_chosen_date_is, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_date),
                RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery(chosenDate),
                FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            tv_find_address = FindViewById<TextviewPrimary>(Resource.Id.tv_find_address);
            FontHelper.SetStyle(this, tv_find_address, StringResource.for_example_in_most_cases_, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            tv_find_address.Visibility = ViewStates.Visible;

            btn_find_address = FindViewById<ButtonSingleClick>(Resource.Id.btn_find_address);
            btn_find_address.Text = StringResource.find_address;
            btn_find_address.Click += ButtonFindAddressClick;
            btn_find_address.Visibility = ViewStates.Visible;

            tv_address = FindViewById<TextviewPrimary>(Resource.Id.tv_address);
            FontHelper.SetStyle(this, tv_address, StringResource.your_original_postcode, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tv_address.Visibility = ViewStates.Visible;

            tv_address_value = FindViewById<TextviewPrimary>(Resource.Id.tv_address_value);
            // The original postcode shown here is also the first postcode in the neighbour check
            // and is sent with the options post.
            FontHelper.SetStyle(this, tv_address_value, postcode, FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            tv_address_value.Visibility = ViewStates.Visible;

            ll_confirmation = FindViewById<LinearLayout>(Resource.Id.ll_confirmation);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_body_another_address_confirm_email),
                LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email,
                FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            // Item1 decides whether the email field is editable and Item2 is its prefill text; the
            // inputs are the keychain "EmailAuth" key plus the updated and original notification
            // emails.
            Tuple<bool, string> optionEmail = RedeliveryHelper.GetLastOptionEmail(
                new KeyChainHelper().GetKeyChainValue("EmailAuth").Key,
                updateNotificationEmail, originalNotificationEmail);

            Email = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.til_confirm_email),
                FindViewById<TextInputEditText>(Resource.Id.et_confirm_email));

            EmailValidator = new InputValidator();
            // A single regex rule; when the text does not match, its message is the validation
            // error shown.
            EmailValidator.AddInput(Email, new List<Validator<string>>
            {
                new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address)
            });

            // When Item1 is false the field is read-only, so the user can only submit the
            // prefilled value.
            Email.Input.Enabled = optionEmail.Item1;

            // Anonymous users get an empty field, which matches the "enter your email" prompt set
            // above, while signed-in users get Item2.
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                Email.Input.Text = optionEmail.Item2;
            }

            Email.Input.EditorAction += EditorAction;
            // Each property change re-evaluates the field's error styling and the submit button's
            // enabled state.
            Email.PropertyChanged += EditFieldPropertyChanged;
            FontHelper.SetEmailEditText(Email.Input);

            button_submit = FindViewById<ButtonPrimary>(Resource.Id.button_confirm_and_book);
            button_submit.Text = StringResource.continue_;
            button_submit.Click += ButtonSubmitClick;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // 333 is the request code used in ButtonFindAddressClick; a cancelled result or any
            // other request code leaves the screen unchanged.
            if (requestCode == 333 && resultCode == Result.Ok)
            {
                TealiumHelper.TrackView(Application, LoginTokenHelper.IsAnonymousUser ? TealiumViewType.AnonRedeliveryInflight_DeliverToAnotherAddress_Details : TealiumViewType.RedeliveryInflight_DeliverToAnotherAddress_Details);
                // retrieveModel is assigned before the null test, so a null result also clears an
                // address picked earlier while leaving the panels as they were.
                retrieveModel = FindPostcodeAddressActivity.GetRetrieveModelFromResult(data);

                if (retrieveModel != null)
                {
                    // Swaps the original-address panel for the chosen-address panel, which shows
                    // the returned Label.
                    ll_new_address.Visibility = ViewStates.Visible;
                    ll_original_address.Visibility = ViewStates.Gone;

                    FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.chosen_delivery_address_text),
                        StringResource.your_chosen_delivery_address_is, FontSizeType.FS18, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.chosen_delivery_address_value),
                        retrieveModel.Label, FontSizeType.FS20, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

                    ll_required_fields.Visibility = ViewStates.Visible;
                    ll_confirmation.Visibility = ViewStates.Visible;


                    // Hides the help text, the original postcode and the find button; nothing in
                    // this class shows them again, so the address cannot be re-picked from this
                    // screen.
                    tv_message_1.Visibility = ViewStates.Gone;
                    tv_find_address.Visibility = ViewStates.Gone;
                    tv_address.Visibility = ViewStates.Gone;
                    tv_address_value.Visibility = ViewStates.Gone;
                    btn_find_address.Visibility = ViewStates.Gone;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares the original postcode with the chosen address's postcode; retrieveModel must be
        /// non-null, which ButtonSubmitClick checks before calling this.
        /// </summary>
        Task StartRedeliveryNeighbouringAsync() =>
            ConnectionManager.StartNeighbourOptionRequestAsync(postcode, retrieveModel.PostalCode);

        /// <summary>
        /// Post details take the current time, the chosen date, the option type and the entered
        /// email; the address is copied field by field from retrieveModel.
        /// </summary>
        async Task StartRedeliveryOptionsPostAsync()
        {
            RIOptionsPostOptionDetails riOptionsPostOptionDetails = new RIOptionsPostOptionDetails(DateTime.Now, chosenDate, optionType, Email.Value);

            RIOptionsPostAddress riOptionsPostAddress = new RIOptionsPostAddress(
                retrieveModel.BuildingName,
                retrieveModel.BuildingNumber,
                retrieveModel.Line1,
                retrieveModel.Line2,
                retrieveModel.Line3,
                retrieveModel.Line4,
                retrieveModel.Line5,
                retrieveModel.Province,
                retrieveModel.City,
                retrieveModel.AdminAreaName,
                retrieveModel.PostalCode,
                retrieveModel.CountryIso2);

            // The progress model is updated before the post call, so it already holds the
            // submitted values whatever the post outcome.
            RedeliveryInflightProgressModel.Instance.SetAddressLabel(retrieveModel.Label);
            RedeliveryInflightProgressModel.Instance.SetEmail(Email.Value);
            RedeliveryInflightProgressModel.Instance.SetOptionsPostDetails(riOptionsPostOptionDetails);
            RedeliveryInflightProgressModel.Instance.SetOptionsPostAddress(riOptionsPostAddress);
            // The two trailing arguments are passed as null for this option.
            await StartOptionsPostAsync(referenceNumber, postcode, riOptionsPostOptionDetails, riOptionsPostAddress, null, null);
        }
        #endregion

        #region Events
        /// <summary>
        /// Error styling follows the sending field, but the submit button always follows
        /// Email.IsValid, whichever field raised the event.
        /// </summary>
        void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is OutlineEditField editField)
            {
                if (!editField.IsValid)
                {
                    editField.Input.SetErrorMode();
                }
                else
                {
                    editField.Input.SetDefaultMode();
                }

                button_submit.Enabled = Email.IsValid;
            }
        }

        private void Scrollview_Touch(object sender, View.TouchEventArgs e)
        {
            // Leaving Handled false lets the scroll view still process the touch after focus is
            // cleared.
            e.Handled = false;
            ClearFocus();
        }

        void EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Done and Next keyboard actions close the keyboard; other actions are
            // ignored.
            if (e.ActionId == global::Android.Views.InputMethods.ImeAction.Done ||
                e.ActionId == global::Android.Views.InputMethods.ImeAction.Next)
            {
                ClearFocus();
            }
        }

        /// <summary>
        /// Shared by the scroll touch and keyboard handlers: it dismisses the keyboard first, then
        /// removes focus from the root layout.
        /// </summary>
        void ClearFocus()
        {
            KeyboardHelper.DismissKeyboard(this);
            ll_root_another_address.ClearFocus();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The footer type follows the flow: RedeliveryBook when booking a redelivery, otherwise
        /// RedeliveryInflight.
        /// </summary>
        protected override void SetGuestFooter()
        {
            if (!isFromBookARedelivery)
            {
                guestFooter = new GuestFooter(this, FooterViewType.RedeliveryInflight, null);
            }
            else
            {
                guestFooter = new GuestFooter(this, FooterViewType.RedeliveryBook, null);
            }
        }

        private void ButtonFindAddressClick(object sender, EventArgs e)
        {
            // The tracked find-address event depends on whether the user is anonymous, as with the
            // screen's view tracking.
            if (Library.SelveTor.Shared.Encryption.LoginTokenHelper.IsAnonymousUser)
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DeliverToAnotherAddress_Select.FindAddressEvent);
            }
            else
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_DeliverToAnotherAddress_Select.FindAddressEvent);
            }

            Intent findAddressIntent = new Intent(this, typeof(FindPostcodeAddressActivity));
            // title_visible is true only in the book-a-redelivery flow; both title extras use the
            // same string for each flow.
            findAddressIntent.PutExtra("key_is_populate_address_tool", true);
            findAddressIntent.PutExtra("title_visible", isFromBookARedelivery);

            findAddressIntent.PutExtra("toolbar_title", isFromBookARedelivery
                    ? StringResource.book_a_redelivery
                    : StringResource.deliver_to_another_address);

            findAddressIntent.PutExtra("page_title", isFromBookARedelivery
                ? StringResource.book_a_redelivery
                : StringResource.deliver_to_another_address);

            // Started for a result with code 333 so that OnActivityResult can pick up the chosen
            // address.
            TransitionHelper.StartActivityForResult(this, findAddressIntent,
                333, viewType: FooterViewType.Undefined, animType: TransitionAnimationType.None);
        }
        private void ButtonSubmitClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);

            // Validation runs before the address check, so the email field shows its error state
            // even when no address is chosen yet.
            EmailValidator.Validate();

            // The address check comes first: with no address, a dialog is shown and the view
            // scrolls to the button, and the email is not checked further.
            if (retrieveModel == null)
            {
                TooltipDialog dialog = new TooltipDialog(this, message: StringResource.please_select_an_address);
                dialog.AddPositiveButton(this, StringResource.ok, () => { });
                dialog.Show();
                ViewHelper.ScrollToView(scrollview, button_submit);
            }
            else if (!Utilities.IsValidEmail(Email.Value) || !EmailValidator.IsValid)
            {
                // Both Utilities.IsValidEmail and the regex validator must pass; if either fails,
                // the view scrolls to the email input.
                ViewHelper.ScrollToView(scrollview, Email.Input);
            }
            else
            {
                // Starts the neighbour postcode check; the flow continues in Success or
                // FailedNetwork.
                StartRedeliveryNeighbouringAsync();
            }
        }

        #region HTTPS
        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.Success(RedeliveryInflightOptionsNeighbourModel model)
        {
            // A match moves on to the options post; otherwise a dialog says the address is not in
            // the user's postcode, and nothing is posted.
            if (model.Matches)
            {
                StartRedeliveryOptionsPostAsync();
            }
            else
            {
                TooltipDialog dialog = new TooltipDialog(this, message: StringResource.sorry_this_address_isnt_in_your_postcode_);
                dialog.AddPositiveButton(this, StringResource.ok, () => { });
                dialog.Show();
            }
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.FailedNetwork(NetworkError model)
        {
            // The error is tracked first, then its own title and message are shown in a dialog
            // with a single OK button.
            TealiumHelper.TrackError(Application, model);

            TooltipDialog dialog = new TooltipDialog(this, model.Title, model.Message);
            dialog.AddPositiveButton(this, StringResource.ok, () => { });
            dialog.Show();
        }
        #endregion
        #endregion
    }
}
