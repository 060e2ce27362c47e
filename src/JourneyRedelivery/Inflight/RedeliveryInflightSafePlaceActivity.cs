/*
 * Runs the in-flight redelivery screen where the user picks a safeplace, optionally describes an
 * "other" place, adds instructions and confirms an email before the request is posted. OnCreate
 * copies postcode, reference, date, emails, address and safeplace options out of the shared
 * RedeliveryInflightProgressModel singleton, fills the dropdown from the safeplace options and
 * wires every input handler. Choosing a dropdown item shows or hides the description section. The
 * continue button validates the selection, the "other" description and the email, may stop at a
 * bin warning dialog, and then builds the request objects, stores them back in the progress model
 * and hands them to StartOptionsPostAsync. Every tracking call picks its anonymous or signed-in
 * variant from LoginTokenHelper.IsAnonymousUser.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using AndroidX.Fragment.App;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.CustomWidgets;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Text;
using Google.Android.Material.TextField;
using Android.Text.Method;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// AdjustResize makes the window shrink when the soft keyboard opens, so the scroll view can
    /// still reach fields below the keyboard.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize)]
    public class RedeliveryInflightSafePlaceActivity : RedeliveryInflightBaseActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// These values are read once in OnCreate; postcode and referenceNumber are passed
        /// unchanged to StartOptionsPostAsync on submit.
        /// </summary>
        private string postcode;
        private string optionType;
        private string referenceNumber;
        private string updateNotificationEmail;
        private string originalNotificationEmail;
        private DateTime chosenDate;
        private InflightAddress originalAddress;
        /// <summary>
        /// Source list for the dropdown; placesList holds its LocationText values in the same
        /// order, so a dropdown position indexes both.
        /// </summary>
        private List<InflightSafeplaceDetails> safePlaceDetails;
        private List<string> placesList;
        /// <summary>
        /// Rebuilt on each submit in StartRedeliveryOptionsPostAsync and then stored in the
        /// progress model.
        /// </summary>
        private RIOptionsPostSafeplaceDetails safeplace;

        public MaterialTextInput Email { get; private set; }

        private MaterialAutoCompleteTextView dropdown_safeplace;
        private TextView _text_input_layout_safeplace_error;
        private TextInputLayout _text_input_layout_safeplace;
        private LinearLayout ll_name_of_safeplace;
        private OutlineEditField Instruction;
        private OutlineEditField outline_safeplace_description;
        /// <summary>
        /// Holds the regex email rule for Email; Validate is run from ButtonSubmitClick.
        /// </summary>
        private InputValidator EmailValidator;
        private LinearLayout ll_root_safe_place;
        private TextInputLayout _text_input_layout_safeplace_description;
        private TextView _text_input_layout_safeplace_description_error;
        private ScrollviewPrimary scrollview;
        private TextviewPrimary tv_description_counter;
        private TextviewPrimary tv_instruction_counter;
        private Button button_submit;

        /// <summary>
        /// Picks the tracked view type from the login state: anonymous users get the Anon variant,
        /// everyone else the signed-in one.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender
        {
            get
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    return TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace;
                }

                return TealiumViewType.RedeliveryInflight_ChooseASafeplace;
            }
        }

        protected override int ContentViewId => Resource.Layout.RedeliveryInflightSafePlaceActivity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Toolbar title switches between the book-a-redelivery and change-delivery-option
            // strings on isFromBookARedelivery; the page title below follows the same flag.
            _ = new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);

            // Each null-conditional chain yields null if OptionsModel, MailPieces or Details is
            // missing, so any of these fields may be null after this block.
            postcode = RedeliveryInflightProgressModel.Instance.PostCode;
            optionType = RedeliveryInflightProgressModel.Instance.OptionType;
            referenceNumber = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.MailPieceId;
            chosenDate = RedeliveryInflightProgressModel.Instance.DeliveryDate;
            updateNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.UpdatedNotificationEmail;
            originalNotificationEmail = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalNotificationEmail;
            safePlaceDetails = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.SafePlaceDetails;
            originalAddress = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalAddress;

            ll_name_of_safeplace = FindViewById<LinearLayout>(Resource.Id.ll_name_of_safeplace);
            ll_root_safe_place = FindViewById<LinearLayout>(Resource.Id.ll_root_safe_place);
            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            // Touching the scroll view clears focus and hides the keyboard; the handler leaves
            // e.Handled false so the touch still reaches the scroll view.
            scrollview.Touch += Scrollview_Touch;
            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            scrollview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            if (!isFromBookARedelivery)
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_title), StringResource.choose_a_safeplace, FontSizeType.H1, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }
            else
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_title), StringResource.book_a_redelivery, FontSizeType.H1, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }                                   

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_mandatory_symbol_1), StringResource.asterisks_, FontSizeType.Standard, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_mandatory_symbol_2), StringResource.asterisks_, FontSizeType.Standard, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_mandatory_symbol_3), StringResource.asterisks_, FontSizeType.Standard, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_mandatory_symbol_4), StringResource.asterisks_, FontSizeType.Standard, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_optional_field), StringResource.required_fields, FontSizeType.Standard, color: ColorHelper.RMGreyHex404044);

            // The date is formatted twice, once for the sentence and once as the setColorText
            // argument, so both strings match and FontHelper gets the exact substring to style.
            string chosen_date = $"{StringResource.your_chosen_date_is} {RedeliveryHelper.GetDayMonthInflightRedelivery(chosenDate)} and delivery option is {StringResource.safeplace}";
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_choose_anoher_option), chosen_date, FontSizeType.Standard, color: ColorHelper.BlackHex2A2A2D, setColorText: $"{RedeliveryHelper.GetDayMonthInflightRedelivery(chosenDate)}", setBoldText: StringResource.safeplace);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_delivery_prefernce_title), StringResource.safeplace, FontSizeType.Standard, color: ColorHelper.BlackHex2A2A2D);

            // The info icon beside the safeplace field opens DisplaySafePlaceTooltip.
            ImageviewHelper.SetImageResource(FindViewById<ImageView>(Resource.Id.imageview_bin_safe_place), Resource.Drawable.ic_more_info, ColorHelper.DarkGreyHex6C6C6C, DisplaySafePlaceTooltip);

            // safePlaceDetails must be non-null here: Select on a null list throws
            // ArgumentNullException and OnCreate stops.
            placesList = safePlaceDetails.Select(x => x.LocationText).ToList();

            _text_input_layout_safeplace = FindViewById<TextInputLayout>(Resource.Id.outlineDeliveryPreferenceSafePlace);
            // The error label is only looked up when the layout exists;
            // SetVisibilityOfSafeplaceTypeError checks both for null before using them.
            if (_text_input_layout_safeplace != null)
            {
                _text_input_layout_safeplace.ErrorEnabled = true;
                _text_input_layout_safeplace_error = _text_input_layout_safeplace.FindViewById<TextView>(Resource.Id.txtError);
            }
            dropdown_safeplace = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.dropdown_safeplace);
            dropdown_safeplace.Hint = StringResource.please_select;
            dropdown_safeplace.OnItemClickListener = this;

            dropdown_safeplace.Adapter = new DropDownListAdapter(
                this,
                Resource.Layout.ListviewRedeliveryItem,
                placesList.ToArray());
            // With no input type and no key listener the field cannot be typed in, so its text
            // only changes by picking a dropdown item.
            dropdown_safeplace.InputType = InputTypes.Null;
            dropdown_safeplace.KeyListener = null;
            dropdown_safeplace.OnItemClickListener = this;

            // The selection error starts hidden; it is shown only by a failed submit and hidden
            // again by OnItemClick.
            SetVisibilityOfSafeplaceTypeError(false);

            ll_name_of_safeplace = FindViewById<LinearLayout>(Resource.Id.ll_name_of_safeplace);            
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_name_of_safeplace), StringResource.description_of_safeplace_without_mandatory, FontSizeType.Standard, color: ColorHelper.BlackHex2A2A2D);

            tv_description_counter = FindViewById<TextviewPrimary>(Resource.Id.tv_description_counter);
            // Counter text has the form "length/limit"; after this it is refreshed from the
            // description input on every TextChanged.
            FontHelper.SetStyle(this, tv_description_counter, $"{tv_description_counter.Text.Length}/{AppConstants.InflightAdditionalDetailsTextCharacterLimit}", FontSizeType.Standard, color: ColorHelper.PlaceholderHintGreyHexC1C6C8);

            _text_input_layout_safeplace_description = FindViewById<TextInputLayout>(Resource.Id.txtinput_safeplace_description);
            _text_input_layout_safeplace_description.ErrorEnabled = true;
            _text_input_layout_safeplace_description_error = _text_input_layout_safeplace_description.FindViewById<TextView>(Resource.Id.txtError);
            // The description field only matters for "other"; its emptiness is checked in
            // ButtonSubmitClick, not by this validator.
            outline_safeplace_description = new OutlineEditField(_text_input_layout_safeplace_description.FindViewById<OutlineEditTextPrimary>(Resource.Id.etoutline_safeplace_description), new StringNotEmptyValidator());
            outline_safeplace_description.Input.SetLineStyle(StringResource.description_of_safeplace_hint, isMultiLine: false, textSize: 16);
            outline_safeplace_description.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);
            outline_safeplace_description.Input.EditorAction += EditorAction;
            outline_safeplace_description.Input.TextChanged += InputSafeplaceDescription_TextChanged;
            // The length filter truncates input past the limit, e.g. pasting more characters than
            // the limit keeps only the first ones, so the counter never exceeds the limit.
            outline_safeplace_description.Input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(AppConstants.InflightAdditionalDetailsTextCharacterLimit) });

            tv_instruction_counter = FindViewById<TextviewPrimary>(Resource.Id.tv_instruction_counter);
            FontHelper.SetStyle(this, tv_instruction_counter, $"{tv_instruction_counter.Text.Length}/{AppConstants.InflightInstructionsPlacementCharacterLimit}", FontSizeType.Standard, color: ColorHelper.PlaceholderHintGreyHexC1C6C8);

            TextviewPrimary txtAddInstructions = FindViewById<TextviewPrimary>(Resource.Id.textview_add_instructions);
            FontHelper.SetStyle(this, txtAddInstructions, StringResource.add_instructions, FontSizeType.Standard, color: ColorHelper.BlackHex2A2A2D);
            TextInputLayout txtinput_safeplace_instruction = FindViewById<TextInputLayout>(Resource.Id.txtinput_safeplace_instruction);
            // Instructions are optional; an empty value is sent as a single space in
            // StartRedeliveryOptionsPostAsync.
            Instruction = new OutlineEditField(txtinput_safeplace_instruction.FindViewById<OutlineEditTextPrimary>(Resource.Id.etoutline_safeplace_instruction), new StringNotEmptyValidator());
            Instruction.Input.SetLineStyle(StringResource.eg_shed_is_green_door_is_unlocked_, isMultiLine: false, textSize: 16);
            Instruction.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);
            Instruction.Input.EditorAction += EditorAction;
            // Focus changes reset the hint color and, on focus gain, send an analytics event.
            Instruction.Input.FocusChange += Instruction_FocusChange;
            Instruction.Input.TextChanged += InputSafeplaceInstructions_TextChanged;
            Instruction.Input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(AppConstants.InflightInstructionsPlacementCharacterLimit) });

            // GetLastOptionEmail gets the stored "EmailAuth" keychain value plus the updated and
            // original notification emails; Item1 of its result sets whether the email field is
            // editable and Item2 is the email to prefill.
            var getOptionsPostEmail = RedeliveryHelper.GetLastOptionEmail(new KeyChainHelper().GetKeyChainValue("EmailAuth").Key, updateNotificationEmail, originalNotificationEmail);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_email_confirmation), LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email, FontSizeType.Standard, color: ColorHelper.BlackHex2A2A2D);
            this.Email = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.txtInputEmail), FindViewById<TextInputEditText>(Resource.Id.etEmail));
            this.EmailValidator = new InputValidator();
            // One regex rule checks the email; the message passed here is what a failed check
            // shows.
            EmailValidator.AddInput(
                 Email,
                 new List<Validator<string>>
                 {
                   new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address)
                 }
             );

            Email.Input.Enabled = getOptionsPostEmail.Item1;

            // Only signed-in users get the email prefilled; anonymous users start with an empty
            // field to type in.
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                Email.Input.Text = getOptionsPostEmail.Item2;
            }

            Email.Input.EditorAction += EditorAction;
            // Property changes on Email are routed to EditFieldPropertyChanged.
            Email.PropertyChanged += EditFieldPropertyChanged;
            Email.Input.FocusChange += Email_FocusChange;
            FontHelper.SetEmailEditText(Email.Input);

            TextviewPrimary txtviewPrivacySub = FindViewById<TextviewPrimary>(Resource.Id.txtview_privacy_sub);            
            var PrivacyString = StringResource.by_continuing_you_are_accepting_our + " " + StringResource.use_of_safeplace_terms_and_;
            // Only the terms phrase inside the sentence is clickable; tapping it tracks the terms
            // event and opens the safeplace modal.
            var ViewPrivacyClick = HyperlinkHelper.Create(PrivacyString, StringResource.use_of_safeplace_terms_and_, action: () =>
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace.DeliveryTermsAndConditionsEvent, null);
                }
                else
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_ChooseASafeplace.DeliveryTermsAndConditionsEvent, null);
                }
                ShowSafeplaceMessage();

            });

            txtviewPrivacySub.SetTextLink(PrivacyString, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, ViewPrivacyClick);
            button_submit = FindViewById<Button>(Resource.Id.button_submit);
            button_submit.Text = StringResource.continue_;
            button_submit.Click += ButtonSubmitClick;
            // Passing null hides the description section, since SetNameOfPlaceVisibility hides it
            // for empty text.
            SetNameOfPlaceVisibility(null);
        }

        /// <summary>
        /// Shows or hides the "please select a safeplace" error by setting the layout's Error and
        /// sizing the txtError label to the small font size, or to zero pixels when hidden.
        /// </summary>
        private void SetVisibilityOfSafeplaceTypeError(bool setVisible)
        {
            if (_text_input_layout_safeplace != null && _text_input_layout_safeplace_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_safeplace.Error = StringResource.please_select_a_safeplace;

                    _text_input_layout_safeplace_error.SetTextSize(Android.Util.ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.Small));
                }
                else
                {
                    _text_input_layout_safeplace.Error = null;

                    _text_input_layout_safeplace_error.SetTextSize(Android.Util.ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// Shows the safeplace terms modal as a dialog fragment, using the safeplace string as its
        /// fragment tag.
        /// </summary>
        private void ShowSafeplaceMessage()
        {
            FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            MyAccountSafeplaceModalFragment dialog = new MyAccountSafeplaceModalFragment();
            dialog.Show(transaction, StringResource.safeplace);
        }
        
        /// <summary>
        /// Only focus gain is tracked; losing focus sends nothing.
        /// </summary>
        private void Email_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TealiumHelper.TrackEvent(this.Application, TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace.ConfirmYourEmailEvent, null);
                }
                else
                {
                    TealiumHelper.TrackEvent(this.Application, TealiumViewType.RedeliveryInflight_ChooseASafeplace.ConfirmYourEmailEvent, null);
                }
            }
        }

        /// <summary>
        /// The hint color is reset on every focus change; on focus gain the event carries the
        /// selected safeplace text and the current instruction length, 0 when Value is null.
        /// </summary>
        private void Instruction_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            Instruction.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);
            if (e.HasFocus)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TealiumHelper.TrackEvent(this.Application, TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace.AddInstructionsEvent(dropdown_safeplace.Text, Instruction.Value?.Length ?? 0), null);
                }
                else
                {
                    TealiumHelper.TrackEvent(this.Application, TealiumViewType.RedeliveryInflight_ChooseASafeplace.AddInstructionsEvent(dropdown_safeplace.Text, Instruction.Value?.Length ?? 0), null);
                }
            }
        }

        /// <summary>
        /// Leaving Handled false lets the scroll view still scroll after focus is cleared.
        /// </summary>
        private void Scrollview_Touch(object sender, View.TouchEventArgs e)
        {
            e.Handled = false;
            ClearFocus();
        }

        /// <summary>
        /// Acts only when the sender is an OutlineEditField: sets that field's error or default
        /// mode from its IsValid, and enables submit only while Email is valid.
        /// </summary>
        private void EditFieldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is OutlineEditField outlineEditField)
            {
                if (!outlineEditField.IsValid)
                {
                    outlineEditField.Input.SetErrorMode();
                }
                else
                {
                    outlineEditField.Input.SetDefaultMode();
                }
                this.button_submit.Enabled = Email.IsValid;
            }
        }

        /// <summary>
        /// Clears focus and hides the keyboard on touch, like Scrollview_Touch.
        /// </summary>
        private void RootLinearLayout_Touch(object sender, View.TouchEventArgs e)
        {
            ClearFocus();
        }

        /// <summary>
        /// Done, Next and Unspecified keyboard actions all hide the keyboard and drop focus rather
        /// than moving to another field; other action ids are ignored.
        /// </summary>
        void EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done || e.ActionId == Android.Views.InputMethods.ImeAction.Next || e.ActionId == Android.Views.InputMethods.ImeAction.Unspecified)
            {
                this.ClearFocus();
            }
        }

        /// <summary>
        /// The keyboard is dismissed first, then focus is cleared from the root layout so no input
        /// keeps it.
        /// </summary>
        private void ClearFocus()
        {
            KeyboardHelper.DismissKeyboard(this);
            ll_root_safe_place.ClearFocus();
        }

        /// <summary>
        /// Shows the description section only when text is non-empty and the dropdown text is
        /// "other", ignoring case; the "other" test reads the dropdown, not the argument. E.g. null
        /// gives Gone; "Shed" gives Gone; "Other" selected gives Visible.
        /// </summary>
        private void SetNameOfPlaceVisibility(string text)
        {
            if (string.IsNullOrEmpty(text) || !string.Equals(dropdown_safeplace.Text, "other", StringComparison.InvariantCultureIgnoreCase))
            {
                ll_name_of_safeplace.Visibility = ViewStates.Gone;
                return;
            }
            ll_name_of_safeplace.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Builds the three request parts, stores them and the email in the progress model, then
        /// awaits StartOptionsPostAsync with them, the reference number, the postcode and the raw
        /// dropdown text.
        /// </summary>
        private async Task StartRedeliveryOptionsPostAsync()
        {
            // Option details carry the current local time, the chosen delivery date, the option
            // type and the email as typed.
            var optionPostOptionDetails = new RIOptionsPostOptionDetails(DateTime.Now, chosenDate, optionType, Email.Value);
            // Address fields come from the original address, with empty strings in the slots that
            // are not copied; if originalAddress is null every copied field is null.
            var optionPostAddress = new RIOptionsPostAddress("",
                                                              originalAddress?.BuildingNumber,
                                                              originalAddress?.AddressLine1,
                                                              "",
                                                              "",
                                                              "",
                                                              "",
                                                              originalAddress?.StateOrProvince,
                                                              originalAddress?.PostTown,
                                                              originalAddress?.County,
                                                              originalAddress?.Postcode,
                                                              originalAddress?.Country);
            // If no option's LocationText matches the dropdown text, this object is posted with
            // its default property values.
            safeplace = new RIOptionsPostSafeplaceDetails();

            // The loop does not stop at the first match, so with duplicate LocationText values the
            // last matching entry wins.
            foreach (var safeplaceDetail in safePlaceDetails)
            {
                if (safeplaceDetail.LocationText == dropdown_safeplace.Text)
                {
                    // Empty instructions are sent as a single space rather than an empty string.
                    safeplace.AdditionalDetails = string.IsNullOrEmpty(Instruction.Value) ? " " : Instruction.Value;

                    // For "other" the request uses a fixed location code with the user's
                    // description as the text; any other choice copies code and text from the
                    // matched option.
                    if (dropdown_safeplace.Text.Equals("other", StringComparison.InvariantCultureIgnoreCase))
                    {
                        safeplace.LocationCode = "20010";
                        safeplace.LocationText = outline_safeplace_description.Value;
                    }
                    else
                    {
                        safeplace.LocationCode = safeplaceDetail.LocationCode;
                        safeplace.LocationText = safeplaceDetail.LocationText;
                    }
                }
            }

            var selectedSafeplace = dropdown_safeplace.Text;
            // These objects go into the shared progress model before the post, and the same
            // instances are passed to StartOptionsPostAsync.
            RedeliveryInflightProgressModel.Instance.SetOptionsPostDetails(optionPostOptionDetails);
            RedeliveryInflightProgressModel.Instance.SetOptionsPostAddress(optionPostAddress);
            RedeliveryInflightProgressModel.Instance.SetSafePlace(safeplace);
            RedeliveryInflightProgressModel.Instance.SetEmail(Email.Value);
            await StartOptionsPostAsync(referenceNumber, postcode, optionPostOptionDetails, optionPostAddress, safeplace, selectedSafeplace);
        }

        /// <summary>
        /// Shows instruction length against its limit, e.g. 12 typed characters gives "12/"
        /// followed by the limit.
        /// </summary>
        private void InputSafeplaceInstructions_TextChanged(object sender, TextChangedEventArgs e)
        {
            tv_instruction_counter.Text = $"{Instruction.Value.Length}/{AppConstants.InflightInstructionsPlacementCharacterLimit}";
        }

        /// <summary>
        /// Any edit to the description hides its required error before the counter is refreshed.
        /// </summary>
        private void InputSafeplaceDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetVisibilityOfSafeplaceDescriptionError(false);
            tv_description_counter.Text = $"{outline_safeplace_description.Value.Length}/{AppConstants.InflightAdditionalDetailsTextCharacterLimit}";
        }

        /// <summary>
        /// Same show-or-hide pattern as SetVisibilityOfSafeplaceTypeError, for the "other"
        /// description's required-information error.
        /// </summary>
        private void SetVisibilityOfSafeplaceDescriptionError(bool setVisible)
        {
            if (_text_input_layout_safeplace_description != null && _text_input_layout_safeplace_description_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_safeplace_description.Error = StringResource.please_enter_the_required_information;

                    _text_input_layout_safeplace_description_error.SetTextSize(Android.Util.ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.Small));
                }
                else
                {
                    _text_input_layout_safeplace_description.Error = null;

                    _text_input_layout_safeplace_description_error.SetTextSize(Android.Util.ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// Delegates to SetNameOfPlaceVisibility, which decides from the dropdown text.
        /// </summary>
        private void UpdateSafePlaceNameVisibility(string safePlace)
        {
            SetNameOfPlaceVisibility(safePlace);
        }

        /// <summary>
        /// The tooltip's "find out more" button opens the safeplace link; OK only dismisses the
        /// dialog.
        /// </summary>
        void DisplaySafePlaceTooltip()
        {
            var alert = new TooltipDialog(
                this,
                title: StringResource.what_is_acceptable_as_a_safeplace,
                message: StringResource.your_chosen_safeplace_should_be_a_);
            alert.AddNegativeButton(this, StringResource.find_out_more, () =>
            {
                LinkHelper.OpenUrl(this, UrlStringResource.safeplace);
            });
            alert.AddPositiveButton(this, StringResource.ok, () =>
            {
                alert.Dismiss();
            });
            alert.Show();
        }
        /// <summary>
        /// Opens the privacy notice screen for the redelivery preferences footer, with no
        /// transition animation.
        /// </summary>
        void DisplayPrivacyPolicyLink()
        {
            TransitionHelper.StartActivity<PrivacyNoticeActivity>(this, FooterViewType.RedeliveryPreferences, TransitionAnimationType.None);
        }

        /// <summary>
        /// Tracks the continue tap, hides the keyboard and runs the email validator so its message
        /// shows, then runs every check; each failing check clears isValid and scrolls to its
        /// field.
        /// </summary>
        private void ButtonSubmitClick(object sender, EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace.ContinueEvent, null);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_ChooseASafeplace.ContinueEvent, null);
            }

            KeyboardHelper.DismissKeyboard(this);
            EmailValidator.Validate();

            bool isValid = true;

            // Empty or whitespace text, or the placeholder string, counts as no selection.
            if (string.IsNullOrWhiteSpace(dropdown_safeplace.Text) || dropdown_safeplace.Text == StringResource.please_select)
            {
                isValid = false;
                ViewHelper.ScrollToView(scrollview, dropdown_safeplace);
                SetVisibilityOfSafeplaceTypeError(true);
            }

            // "other", in any case, needs a description with at least one non-whitespace
            // character.
            if (dropdown_safeplace.Text.Equals("other", StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrWhiteSpace(outline_safeplace_description.Value))
            {
                isValid = false;
                ViewHelper.ScrollToView(scrollview, outline_safeplace_description.Input);
                SetVisibilityOfSafeplaceDescriptionError(true);
            }

            // The email blocks submit only when both Utilities.IsValidEmail and the regex
            // validator reject it.
            if (!Utilities.IsValidEmail(Email.Value) && !EmailValidator.IsValid)
            {
                isValid = false;
                ViewHelper.ScrollToView(scrollview, Email.Input);
            }

            if (isValid)
            {
                // For "other", the description and instructions are checked for bin mentions; if
                // found, the warning dialog replaces the direct post and the method returns.
                if (dropdown_safeplace != null && dropdown_safeplace.Text.Equals(StringResource.other, StringComparison.OrdinalIgnoreCase))
                {
                    if(DeliveryPreferenceHelper.SafePlaceDescriptionHasBins(outline_safeplace_description?.Input?.Text, Instruction?.Input?.Text))
                    {
                        string message = $"{StringResource.please_make_sure_your_safeplace_}{Environment.NewLine}{Environment.NewLine}{StringResource.for_example_inside_a_bin_is_never_}";

                        // The rules phrase inside the warning text opens the same safeplace
                        // tooltip as the info icon.
                        HyperlinkHelper linktest = HyperlinkHelper.Create(message, StringResource.safeplace_meets_our_rules, action: DisplaySafePlaceTooltip);

                        var alert = new TooltipDialog(this, title: StringResource.did_you_say_bin, message: message, hyperlink: linktest);
                        // "Edit safeplace" only closes the dialog, leaving the form as it was.
                        alert.AddNegativeButton(this, StringResource.edit_safeplace, alert.Dismiss);
                        alert.AddPositiveButton(this, StringResource.save_and_continue, () =>
                        {
                            alert.Dismiss();
                            // The post starts without being awaited, so the dialog callback and
                            // the click handler return at once.
                            StartRedeliveryOptionsPostAsync().ConfigureAwait(false);
                        });
                        alert.Show();
                        return;
                    }
                }

                StartRedeliveryOptionsPostAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Tracks the selection, hides the "please select" error and passes the chosen entry to the
        /// visibility update; position indexes placesList because the adapter was built from the
        /// same array.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace.SafeplaceEvent, null);

            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_ChooseASafeplace.SafeplaceEvent, null);
            }
            SetVisibilityOfSafeplaceTypeError(false);
            // SetNameOfPlaceVisibility reads the dropdown text, so this relies on the field
            // already holding the chosen item when OnItemClick fires.
            var safePlace = placesList[position];
            UpdateSafePlaceNameVisibility(safePlace);
        }
    }
}
