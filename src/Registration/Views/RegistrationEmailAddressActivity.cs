/*
 * Runs a five-step registration form inside one activity, showing one step's view at a time and
 * gathering values into the view model's Details. Continue validates and stores the current step,
 * then advances. The address step has no Continue button; it advances only when the embedded
 * address search publishes an address. OnChanged is the single observer for loading status, the
 * chosen address, navigation and API responses. A forward navigation event hands off to email
 * verification, and a failed response shows a RegistrationResultFragment. Back closes an open
 * error or support view first, then goes back a step, and only leaves the activity from step 0.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.MyAccount;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyLogin;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// Registration, one step at a time: email, password, name and mobile, address, then the
    /// marketing choices and the terms, which create the account. A new account's email must be
    /// verified before it can log in, so success goes to the verify email screen.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class RegistrationEmailAddressActivity : MyAccountBaseActivity, IObserver, IRegResultFragmentsNavigation
    {
        /// <summary>
        /// Step numbers are positions in the steps array built in OnCreate: 0 is email, 1 password,
        /// 2 name and mobile, 3 address and 4 terms.
        /// </summary>
        private const int AddressStep = 3;
        private const int TermsStep = 4;
        /// <summary>
        /// The server's code for an email that already has an account.
        /// </summary>
        private const string EmailExistsErrorCode = "E0409";

        private View[] steps;
        private int step;
        private RegistrationViewModel viewModel;
        private RegistrationAddressSearchViewModel addressViewModel;
        private MaterialTextInput email, password, firstName, lastName, mobile;
        private InputValidator emailValidator, passwordValidator, firstNameValidator, lastNameValidator, mobileValidator;
        private CheckBox marketingEmail, marketingSms, marketingPost, terms;
        private TextviewPrimary termsError;
        private ButtonPrimary continueButton;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Registration;
        protected override string PageTitle => StringResource.register;
        protected override int ContentViewId => Resource.Layout.activity_registration;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            new CustomToolbar(this, StringResource.register);

            var provider = new ViewModelProvider(this);
            viewModel = provider.Get(Java.Lang.Class.FromType(typeof(RegistrationViewModel))) as RegistrationViewModel;
            viewModel.GetApiStatus().Observe(this, this);
            viewModel.GetApiResponse().Observe(this, this);
            viewModel.GetNavigationEvent().Observe(this, this);
            // This runs on every OnCreate, so values the view model kept from an earlier instance
            // are cleared while the form restarts at step 0.
            viewModel.Details.ResetValues();
            addressViewModel = provider.Get(Java.Lang.Class.FromType(typeof(RegistrationAddressSearchViewModel))) as RegistrationAddressSearchViewModel;
            addressViewModel.Content.SetConfirmationButtonText(StringResource.continue_);
            // No address is offered in advance, so the user has to search for one.
            addressViewModel.Content.SetPrimaryAddress(null);
            addressViewModel.Content.GetNewAddressDetails().Observe(this, this);

            // The last argument is the maximum length: 128 for email and password, 40 for each
            // name and 20 for mobile.
            email = Field(Resource.Id.tv_registration_email_label, StringResource.email, Resource.Id.til_registration_email, Resource.Id.tie_registration_email, 128);
            emailValidator = Validator(email, new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address));
            password = Field(Resource.Id.tv_registration_password_label, StringResource.password, Resource.Id.til_registration_password, Resource.Id.tie_registration_password, 128);
            // Each edit feeds the view model's password rules and clears any error shown, so an
            // error set at step 1 goes away as soon as the user types.
            password.PropertyChanged += (s, e) =>
            {
                viewModel.Content.PasswordChanged(password.Input.Text);
                password.SetValid();
            };
            // This validator holds only the not-empty rule. The strength rules are checked through
            // viewModel.Content.IsPasswordValid in ContinueClick.
            passwordValidator = Validator(password);
            firstName = Field(Resource.Id.tv_registration_first_name_label, StringResource.first_name, Resource.Id.til_registration_first_name, Resource.Id.tie_registration_first_name, 40);
            firstNameValidator = Validator(firstName);
            lastName = Field(Resource.Id.tv_registration_last_name_label, StringResource.last_name, Resource.Id.til_registration_last_name, Resource.Id.tie_registration_last_name, 40);
            lastNameValidator = Validator(lastName);
            mobile = Field(Resource.Id.tv_registration_mobile_label, StringResource.mobile, Resource.Id.til_registration_mobile, Resource.Id.tie_registration_mobile, 20);
            mobile.Input.InputType = Android.Text.InputTypes.ClassPhone;
            mobileValidator = Validator(mobile, new RegexMatchValidator(PersonalDetailsHelper.PhoneNumberPattern, StringResource.please_enter_a_valid_uk_phone_));

            marketingEmail = CheckBox(Resource.Id.cb_registration_marketing_email, StringResource.email_me_news_and_offers);
            marketingSms = CheckBox(Resource.Id.cb_registration_marketing_sms, StringResource.text_me_news_and_offers);
            marketingPost = CheckBox(Resource.Id.cb_registration_marketing_post, StringResource.post_me_news_and_offers);
            terms = CheckBox(Resource.Id.cb_registration_terms, string.Empty);
            // The box starts ticked only when both the terms and the privacy policy were agreed
            // earlier.
            terms.Checked = PreferencesHelper.GetAgreedTnC(this) && PreferencesHelper.GetAgreedPrivacyPolicy(this);
            string termsText = StringResource.i_agree_to_the_app_terms_of_use_;
            FindViewById<TextviewPrimary>(Resource.Id.tv_registration_terms).SetTextLink(termsText, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, new[]
            {
                HyperlinkHelper.Create(termsText, StringResource.app_terms_of_use, () => TransitionHelper.StartActivity<TermsOfUseActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown)),
                HyperlinkHelper.Create(termsText, StringResource.app_privacy_policy, () => TransitionHelper.StartActivity<PrivacyNoticeActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown))
            });
            termsError = FindViewById<TextviewPrimary>(Resource.Id.tv_registration_terms_error);
            FontHelper.SetStyle(this, termsError, StringResource.please_agree_to_the_terms_to_continue, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.DarkRedHexD31820);

            continueButton = FindViewById<ButtonPrimary>(Resource.Id.btn_registration_continue);
            continueButton.Click += ContinueClick;

            // The address search fragment is added into the container that is itself step 3, so it
            // is shown and hidden along with that step.
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.container_registration_password_rules, new PasswordValidationFragment<RegistrationViewModel>())
                .Add(Resource.Id.container_registration_address, new AddressSearchFragment<RegistrationAddressSearchViewModel>(isRegistration: true))
                .Commit();

            // The order of these ids fixes the step numbers that the constants and ContinueClick
            // rely on.
            steps = new[] { Resource.Id.ll_registration_email, Resource.Id.ll_registration_password, Resource.Id.ll_registration_name,
                Resource.Id.container_registration_address, Resource.Id.ll_registration_terms }.Select(id => FindViewById<View>(id)).ToArray();
            ShowStep(0);
        }

        private MaterialTextInput Field(int labelId, string label, int layoutId, int inputId, int maxLength)
        {
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(labelId), label, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var input = new MaterialTextInput(FindViewById<TextInputLayout>(layoutId), FindViewById<TextInputEditText>(inputId));
            input.SetMaxLength(maxLength);
            input.SetCursorColor(ColorHelper.RedHexD40918);
            return input;
        }

        private static InputValidator Validator(MaterialTextInput input, params Validator<string>[] rules)
        {
            var validator = new InputValidator();
            // The not-empty rule is placed first in every validator's list, ahead of any extra
            // rules passed in.
            validator.AddInput(input, rules.Prepend(new StringNotEmptyValidator(StringResource.please_enter_the_required_information)).ToList());
            return validator;
        }

        private CheckBox CheckBox(int id, string text)
        {
            var checkBox = FindViewById<CheckBox>(id);
            checkBox.Text = text;
            return checkBox;
        }

        /// <summary>
        /// Views are hidden with Gone so hidden steps take no space. Example: ShowStep(3) leaves
        /// only the address container visible and hides Continue; ShowStep(4) shows the terms with
        /// the button reading "create account".
        /// </summary>
        private void ShowStep(int next)
        {
            step = next;
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i].Visibility = i == step ? ViewStates.Visible : ViewStates.Gone;
            }
            continueButton.Visibility = step == AddressStep ? ViewStates.Gone : ViewStates.Visible;
            continueButton.Text = step == TermsStep ? StringResource.create_account : StringResource.continue_;
        }

        private static bool Validate(params InputValidator[] validators)
        {
            // Every validator runs before the results are combined, so each invalid field shows
            // its error. Calling Validate inside All would stop at the first failure and leave
            // later fields unmarked.
            foreach (var validator in validators)
            {
                validator.Validate();
            }
            return validators.All(x => x.IsValid);
        }

        private async void ContinueClick(object sender, EventArgs e)
        {
            var newUser = viewModel.Details.NewUser;
            // When a when-clause fails, no case matches, so the step stays where it is and the
            // errors from Validate remain. Step 3 has no case, because Continue is hidden there.
            switch (step)
            {
                case 0 when Validate(emailValidator):
                    newUser.Email = email.Value;
                    ShowStep(1);
                    break;
                case 1:
                    // The empty check runs first. The strength message then replaces any error
                    // when the rules are not met, and the password is stored only when both checks
                    // pass.
                    bool passwordGiven = Validate(passwordValidator);
                    if (!viewModel.Content.IsPasswordValid)
                    {
                        password.SetInvalid(StringResource.make_sure_your_password_contains_all_);
                    }
                    else if (passwordGiven)
                    {
                        viewModel.Details.Password = password.Input.Text;
                        ShowStep(2);
                    }
                    break;
                case 2 when Validate(firstNameValidator, lastNameValidator, mobileValidator):
                    newUser.FirstName = firstName.Value;
                    newUser.LastName = lastName.Value;
                    newUser.MobileNumber = mobile.Value;
                    ShowStep(AddressStep);
                    break;
                case TermsStep:
                    // This is set on every press, so the error disappears once the box is ticked
                    // and Continue is pressed again.
                    termsError.Visibility = terms.Checked ? ViewStates.Gone : ViewStates.Visible;
                    if (terms.Checked)
                    {
                        newUser.MarketingPreferences.Email = marketingEmail.Checked;
                        newUser.MarketingPreferences.Sms = marketingSms.Checked;
                        newUser.MarketingPreferences.Post = marketingPost.Checked;
                        newUser.TermsAndConditions.Accepted = true;
                        // The outcome is not read here; it arrives through the observed live data
                        // in OnChanged.
                        await viewModel.CreateAccountAsync();
                    }
                    break;
            }
        }

        public void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is ApiStatusLiveData status)
            {
                UpdateLoadingDialogStatus(status.ApiStatus);
            }
            if (p0 is NewAddressLiveData address)
            {
                var a = address.NewAddress;
                viewModel.Details.NewUser.Address = new UserAddressModel
                {
                    DisplayName = a.DisplayName ?? "Home", FlatName = a.FlatName, PropertyName = a.PropertyName, PropertyNumber = a.PropertyNumber,
                    Street = a.Street, City = a.City, County = a.County, PostCode = a.PostCode, Country = a.Country,
                    Dps = a.Dps, DpsFlag = a.DpsFlag, Latitude = a.Latitude, Longitude = a.Longitude
                };
                // Publishing an address is the only way past the address step.
                ShowStep(TermsStep);
            }
            if (p0 is NavigationEventLiveData navigation && navigation.Event == NavigationEvent.Forward)
            {
                PreferencesHelper.SetHasUserJustRegistered(1);
                var intent = new Intent(this, typeof(VerifyEmailActivity));
                // The email is read before ResetValues, which would otherwise clear it.
                intent.PutExtra(VerifyEmailActivity.KeyEmailToVerify, viewModel.Details.NewUser.Email);
                viewModel.Details.ResetValues();
                TransitionHelper.StartActivity(this, intent, FooterViewType.None, TransitionAnimationType.SlideUpDown);
                // Finishing removes the form, so going back from verification does not return to
                // it.
                Finish();
            }
            if (p0 is ApiResponseLiveData response && !response.IsSuccess)
            {
                bool emailExists = response.ErrorCode == EmailExistsErrorCode;
                ShowError(new RegistrationError
                {
                    ErrorMessage = response.ErrorMessage,
                    ErrorActionName = emailExists ? StringResource.log_in : StringResource.try_again,
                    Action = emailExists
                        ? () => { TransitionHelper.StartActivity<LoginActivity>(this); Finish(); return Task.CompletedTask; }
                        : () => { CloseError(); return viewModel.CreateAccountAsync(); }
                });
            }
        }

        private void ShowError(IErrorContent error) =>
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container_registration_result, new RegistrationResultFragment(error)).Commit();

        /// <summary>
        /// Closes the support view or the error shown over the steps; true when there was one.
        /// </summary>
        private bool CloseError()
        {
            // Only the support view is added to the back stack. Because support replaced the error
            // in the same container, popping it brings back the error that was under it.
            if (SupportFragmentManager.PopBackStackImmediate())
            {
                return true;
            }
            var result = SupportFragmentManager.FindFragmentById(Resource.Id.container_registration_result);
            if (result == null)
            {
                return false;
            }
            SupportFragmentManager.BeginTransaction().Remove(result).Commit();
            return true;
        }

        public void NavigateToSupport() =>
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container_registration_result, new RegistrationSupportFragment()).AddToBackStack(null).Commit();

        public void CloseSupport() => SupportFragmentManager.PopBackStackImmediate();

        public override void OnBackClicked()
        {
            if (CloseError())
            {
                return;
            }
            // Stepping back keeps whatever the user already typed in the fields.
            if (step > 0)
            {
                ShowStep(step - 1);
                return;
            }
            base.OnBackClicked();
        }

        private class RegistrationError : IErrorContent
        {
            /// <summary>
            /// Every registration error allows closing, so the close link is always shown.
            /// </summary>
            public bool ErrorCanClose => true;
            public string ErrorActionName { get; init; }
            public string ErrorTitle => StringResource.oops;
            public string ErrorMessage { get; init; }
            public Func<Task> Action { get; init; }

            public Task ErrorActionAsync() => Action();
        }
    }
}
