/*
 * Lets the signed-in user view and edit their mobile and home phone numbers. OnCreate gets a view
 * model scoped to this activity and subscribes this activity to five of its live-data streams. It
 * then styles the labels, sets up both inputs with validators, and fills them from the shared
 * MyAccountDetails.Instance. Tapping save validates the mobile number and records analytics. If
 * either number differs from the cached values, it copies both into the view model's request model
 * and asks it to save. Results come back through OnChanged, which picks a branch by the runtime
 * type of each update.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Lifecycle;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.MyAccount;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using System;
using System.Collections.Generic;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.HelperGeneral;
using MyAccountDetails = SelveTor.Droid.JourneyMyAccount.ViewModels.MyAccountDetails;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Portrait only. The keyboard starts hidden, and when it opens the window resizes around it
    /// instead of panning.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class MyAccountContactNumbersActivity : MyAccountBaseActivity, IObserver
    {
        /// <summary>
        /// Each wrapper pairs a TextInputLayout with its edit text.
        /// </summary>
        private MaterialTextInput MobileNumber { get; set; }
        private MaterialTextInput HomeNumber { get; set; }
        /// <summary>
        /// The mobile validator requires non-empty text that matches the pattern. The home
        /// validator checks only the pattern, and ValidateAllFields runs it only when the home
        /// field has text, which makes the home number optional.
        /// </summary>
        private InputValidator mobileNumberValidator;
        private InputValidator homeNumberValidator;
        private ContactNumbersViewModal viewModel;

        protected override string PageTitle => StringResource.contact_numbers;
        protected override int ContentViewId => Resource.Layout.activity_my_account_contact_numbers;
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.ContactDetails;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // ViewModelProvider keyed to this activity returns the same instance across
            // configuration changes. The as-cast yields null on a type mismatch, which the
            // null-conditional calls below tolerate.
            viewModel = (new ViewModelProvider(this)).Get(Java.Lang.Class.FromType(typeof(ContactNumbersViewModal))) as ContactNumbersViewModal;
            // This activity is both lifecycle owner and observer for every stream. All updates
            // therefore arrive at OnChanged and stop once the activity is destroyed.
            viewModel?.GetApiStatus().Observe(this, this);
            viewModel?.GetApiResponse().Observe(this, this);
            viewModel?.GetFormValidationRequest().Observe(this, this);
            viewModel?.GetAccessTokenResult().Observe(this, this);
            viewModel?.GetMyAccountCurrentDetails().Observe(this, this);

            new CustomToolbar(this, StringResource.manage_account);

            var requiredFieldsTextView = FindViewById<TextviewPrimary>(Resource.Id.required_fields_txt);
            requiredFieldsTextView.SetStyle(this,
                string.Empty,
                FontSizeType.Small,
                FontFaceType.Normal,
                ColorHelper.BlackHex2A2A2D);
            // Builds the "required fields" note with a red asterisk prefix, matching the asterisk
            // on the mobile label.
            requiredFieldsTextView.TextFormatted =
                MyAccountHelper.PrefixAsteriskString(StringResource.required_fields, ColorHelper.RedHexD40918);

                    // The label is styled with empty text and then given asterisk-prefixed
                    // formatted text, marking mobile as required. The home label below gets plain
                    // text.
                    var mobileTextView = FindViewById<TextviewPrimary>(Resource.Id.mobileTextView);
                    mobileTextView.SetStyle(this,
                string.Empty,
                FontSizeType.Small,
                FontFaceType.Normal,
                ColorHelper.BlackHex2A2A2D);
            mobileTextView.TextFormatted = MyAccountHelper.PrefixAsteriskString(
                StringResource.mobile,
                ColorHelper.RedHexD40918);

            var homeTextView = FindViewById<TextviewPrimary>(Resource.Id.homeTextView);
            homeTextView.SetStyle(this,
                StringResource.home,
                FontSizeType.Small,
                FontFaceType.Normal,
                ColorHelper.BlackHex2A2A2D);

            MobileNumber = new MaterialTextInput(
                FindViewById<TextInputLayout>(Resource.Id.mobileContainer),
                FindViewById<TextInputEditText>(Resource.Id.inputMobile),
                null);
            // No IME action, input capped at 20 characters, a phone autofill hint, and a
            // phone-class input type for the numeric phone keypad.
            MobileNumber.Input.ImeOptions = ImeAction.None;
            MobileNumber.SetMaxLength(20);
            MobileNumber.Input.SetAutofillHints(View.AutofillHintPhone);
            MobileNumber.Input.InputType = Android.Text.InputTypes.ClassPhone;

            mobileNumberValidator = new InputValidator();
            // Empty input fails with the required-information message. Non-empty input must match
            // the shared phone-number pattern.
            mobileNumberValidator.AddInput(MobileNumber, new List<Validator<string>>
            {
                new StringNotEmptyValidator(StringResource.please_enter_the_required_information),
                new RegexMatchValidator(PersonalDetailsHelper.PhoneNumberPattern, StringResource.please_enter_a_valid_uk_phone_),
            });

            HomeNumber = new MaterialTextInput(
                FindViewById<TextInputLayout>(Resource.Id.homeContainer),
                FindViewById<TextInputEditText>(Resource.Id.inputHome),
                null);
            HomeNumber.Input.ImeOptions = ImeAction.None;
            HomeNumber.Input.InputType = Android.Text.InputTypes.ClassPhone;
            HomeNumber.SetMaxLength(20);

            homeNumberValidator = new InputValidator();
            // This validator has only the pattern check, so ValidateAllFields skips it when the
            // home field is blank.
            homeNumberValidator.AddInput(HomeNumber, new RegexMatchValidator(PersonalDetailsHelper.PhoneNumberPattern, StringResource.please_enter_a_valid_uk_phone_));
   
            var saveChanges = FindViewById<ButtonPrimary>(Resource.Id.saveChanges);
            saveChanges.Text = StringResource.save;
            saveChanges.Click += SaveChanges;
            // Runs after both inputs exist. The values it loads from the singleton become the
            // baseline that OnBackClicked and SaveChanges compare against.
            PopulateFields();           
        }

        private void PopulateFields()
        {
            MobileNumber.Input.Text = MyAccountDetails.Instance.MobileNumber;
            HomeNumber.Input.Text = MyAccountDetails.Instance.HomeNumber;
        }

        /// <summary>
        /// One observer serves all five streams. Each branch tests the concrete type of the update,
        /// so a given update runs only its matching branch.
        /// </summary>
        public void OnChanged(Java.Lang.Object data)
        {
            if (data is ApiStatusLiveData)
            {
                var apiState = (ApiStatusLiveData)data;
                if (apiState != null)
                {
                    // Shows or hides the loading dialog according to the reported status.
                    UpdateLoadingDialogStatus(apiState.ApiStatus);
                }
            }

            if (data is ApiResponseLiveData)
            {
                var apiResponseLiveData = data as ApiResponseLiveData;
                if (apiResponseLiveData != null && apiResponseLiveData.IsSuccess)
                {
                    TooltipDialog.Show(this, StringResource.saved, StringResource.your_contact_numbers_have_, null);
                }
                else
                {
                    // Any response that is not a success shows its error message with a retry
                    // button. The retry goes through SaveContactNumbersAsync and logs the user out
                    // if the request is unauthorised.
                    var tooltipDialog = new TooltipDialog(this, StringResource.oops, apiResponseLiveData.ErrorMessage);
                    tooltipDialog.AddPositiveButton(this, StringResource.try_again, async () =>
                    {
                        try
                        {
                            await viewModel.SaveContactNumbersAsync();
                        }
                        catch (Library.SelveTor.Portable.Network.HttpClientRequest.UnauthorisedException)
                        {
                            LogUserOut(this);
                        }
                    });
                    // Cancel only dismisses the dialog.
                    tooltipDialog.AddNegativeButton(this, StringResource.cancel, () => //Do Nothing
                    {
                    });
                    tooltipDialog.Show();
                }
            }

            if (data is FormValidationRequestLiveData)
            {
                var validationRequestLiveData = data as FormValidationRequestLiveData;
                // The view model asks for validation, and ValidateAllFields reports the outcome
                // back through SetFormValid.
                if (validationRequestLiveData != null && validationRequestLiveData.ValidateForm)
                {
                    ValidateAllFields();
                }
            }

            if (data is AccessTokenResultLiveData)
            {
                var tokenResultLiveData = data as AccessTokenResultLiveData;
                if (tokenResultLiveData != null)
                {
                    // Hands refreshed access tokens to the base activity.
                    UpdateAccessTokens(tokenResultLiveData.AccessTokens);
                }
            }

            if (data is MyAccountDetails)
            {
                var details = data as MyAccountDetails;
                if (details != null)
                {
                    // Refreshed details update only the cached singleton, not the inputs. Typed
                    // text stays on screen while the baseline for change detection moves.
                    UpdateContactDetails(details);
                }
            }
        }

        /// <summary>
        /// Copies email as well as both numbers into the shared instance.
        /// </summary>
        private void UpdateContactDetails(MyAccountDetails details)
        {
            MyAccountDetails.Instance.Email = details.Email;
            MyAccountDetails.Instance.MobileNumber = details.MobileNumber;
            MyAccountDetails.Instance.HomeNumber = details.HomeNumber;
        }

        /// <summary>
        /// Example: mobile valid and home blank gives SetFormValid(true). Mobile valid and home
        /// "abc" (failing the pattern) gives false. Mobile empty gives false whatever the home
        /// value.
        /// </summary>
        private void ValidateAllFields()
        {
            mobileNumberValidator.Validate();

            if (!mobileNumberValidator.IsValid)
            {
                // An invalid mobile number records both an error view and an invalid-mobile error
                // in analytics.
                TealiumHelper.TrackView(Application, TealiumViewType.ContactDetailsError);
                TealiumHelper.TrackError(Application, TealiumViewType.ContactDetailsError.ErrorInvalidMobileNumber);
            }

            if (!string.IsNullOrWhiteSpace(HomeNumber.Input.Text))
            {
                // Running it only on non-blank text stops an empty optional home number from
                // failing the pattern check.
                homeNumberValidator.Validate();
            }

            if (!string.IsNullOrWhiteSpace(HomeNumber.Input.Text))
            {
                bool isFormValid = homeNumberValidator.IsValid && mobileNumberValidator.IsValid;
                viewModel.SetFormValid(isFormValid);
            }
            else
            {
                viewModel.SetFormValid(mobileNumberValidator.IsValid);
            }
        }

        /// <summary>
        /// Compares case-insensitively against the cached values. Any difference in either number
        /// asks before leaving; otherwise the base back behaviour runs.
        /// </summary>
        public override void OnBackClicked()
        {
            if (!MyAccountDetails.Instance.HomeNumber.Equals(HomeNumber.Input.Text, StringComparison.OrdinalIgnoreCase) ||
                !MyAccountDetails.Instance.MobileNumber.Equals(MobileNumber.Input.Text, StringComparison.OrdinalIgnoreCase))
            {
                ShowLeaveDialog();
            }
            else
            {
                base.OnBackClicked();
            }
        }

        private async void SaveChanges(object sender, EventArgs e)
        {
            // The validity result here only chooses which analytics event is recorded. Whether a
            // save is sent depends on the change check below.
            mobileNumberValidator.Validate();
            if (!mobileNumberValidator.IsValid)
            {
                TealiumHelper.TrackView(Application, TealiumViewType.ContactDetailsError);
                TealiumHelper.TrackEvent(Application, TealiumViewType.ContactDetailsError.SaveEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.ContactDetails.SaveContactDetailsEvent);
            }

            // Uses case-sensitive string inequality, unlike OnBackClicked. Example: cached "07000"
            // and typed "07000" sends nothing and shows no dialog. Changing either number sends
            // both current values.
            if (MyAccountDetails.Instance.HomeNumber != HomeNumber.Input.Text || MyAccountDetails.Instance.MobileNumber != MobileNumber.Input.Text)
            {
                // Fills the request model the view model sends. The save's outcome comes back
                // through the observed live data to OnChanged.
                viewModel.reqModel.HomeNumber = HomeNumber.Input.Text;
                viewModel.reqModel.MobileNumber = MobileNumber.Input.Text;

                try
                {
                    await viewModel.TrySavingContactDetailsAsync();
                }
                catch (Library.SelveTor.Portable.Network.HttpClientRequest.UnauthorisedException)
                {
                    // An unauthorised response ends the session rather than showing an error.
                    LogUserOut(this);
                }
            }
        }
    }
}
