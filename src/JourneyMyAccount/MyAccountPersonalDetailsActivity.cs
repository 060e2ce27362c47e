/*
 * Shows an editable form of title, first name and last name, prefilled from the shared
 * MyAccountDetails.Instance and saved through PersonalDetailsViewModal. OnCreate registers the
 * activity as the observer of four view-model LiveData streams, and OnChanged picks a branch by
 * the runtime type of each emitted object: loading status, save result, validation request or
 * refreshed account details. Pressing save compares the form with the singleton. If nothing
 * differs the screen finishes; otherwise the form values go into viewModel.reqModel and a save is
 * awaited. Validation results go back to the view model through SetFormValid, and an
 * UnauthorisedException from any save logs the user out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Lifecycle;
using Google.Android.Material.TextField;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.MyAccount;
using Library.SelveTor.Shared.Tealium;
using View = Android.Views.View;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// The screen is portrait only, the keyboard starts hidden and the window resizes when the
    /// keyboard opens.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class MyAccountPersonalDetailsActivity : MyAccountBaseActivity, AdapterView.IOnItemClickListener, IObserver
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.PersonalDetails;
        protected override string PageTitle => StringResource.personal_details;
        protected override int ContentViewId => Resource.Layout.activity_personal_details;

        /// <summary>
        /// A read-only picker: typing is disabled in OnCreate, so its text changes only through
        /// SetText calls.
        /// </summary>
        private MaterialAutoCompleteTextView dropdown_title;

        TextInputLayout text_input_layout_title { get; set; }
        MaterialTextInput FirstName { get; set; } 
        MaterialTextInput LastName { get; set; }
        InputValidator firstNameValidator;
        InputValidator lastNameValidator;
        /// <summary>
        /// These are the adapter's items, but OnItemClick maps the clicked position into a fresh
        /// PersonalDetailsHelper.Titles() list, so both must list titles in the same order.
        /// </summary>
        string[] titleValues;
        PersonalDetailsViewModal viewModel;
        ButtonPrimary btn_save;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The provider is scoped to this activity. Passing this as both lifecycle owner and
            // observer sends every stream to OnChanged, and only while the activity is active.
            viewModel = new ViewModelProvider(this).Get(Java.Lang.Class.FromType(typeof(PersonalDetailsViewModal))) as PersonalDetailsViewModal;
            viewModel?.GetApiStatus().Observe(this, this);
            viewModel?.GetApiResponse().Observe(this, this);
            viewModel?.GetFormValidationRequest().Observe(this, this);
            viewModel?.GetMyAccountCurrentDetails().Observe(this, this);

            //Custom toolbar
            new CustomToolbar(this, StringResource.manage_account);

            TextviewPrimary tv_my_account = FindViewById<TextviewPrimary>(Resource.Id.tv_my_account);
            FontHelper.SetStyle(this, tv_my_account, StringResource.title, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            TextviewPrimary tv_required_fields = FindViewById<TextviewPrimary>(Resource.Id.tv_required_fields);
            FontHelper.SetStyle(this, tv_required_fields, string.Empty, FontSizeType.Regular, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tv_required_fields.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.required_fields, ColorHelper.RedHexD40918);

            text_input_layout_title = FindViewById<TextInputLayout>(Resource.Id.text_input_layout_title);
            text_input_layout_title.ErrorEnabled = true;
            dropdown_title = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.dropdown_title);
            dropdown_title.OnItemClickListener = this;
            dropdown_title.Hint = StringResource.select_title;
            // A null input type plus a null key listener block keyboard entry, so the title can
            // only come from the list.
            dropdown_title.InputType = InputTypes.Null;
            dropdown_title.KeyListener = null;
            titleValues = PersonalDetailsHelper.Titles().ToArray();
            dropdown_title.Adapter = new DropDownListAdapter(this, Resource.Layout.layout_dropdown_option_header, titleValues);


            // Each name gets its own validator so OnSaveButtonClicked and ValidateAllFields can
            // read each field's IsValid separately.
            firstNameValidator = new InputValidator();
            lastNameValidator = new InputValidator();

            TextviewPrimary tv_first_name_title = FindViewById<TextviewPrimary>(Resource.Id.tv_first_name_title);
            FontHelper.SetStyle(this, tv_first_name_title, string.Empty, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tv_first_name_title.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.first_name, ColorHelper.RedHexD40918);

            TextviewPrimary tv_last_name_title = FindViewById<TextviewPrimary>(Resource.Id.tv_last_name_title);
            FontHelper.SetStyle(this, tv_last_name_title, string.Empty, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tv_last_name_title.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.last_name, ColorHelper.RedHexD40918);

            FirstName = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.text_input_layout_first_name), FindViewById<TextInputEditText>(Resource.Id.edit_text_first_name), null);
            FirstName.Input.ImeOptions = ImeAction.None;
            // Both names are capped at 40 characters.
            FirstName.SetMaxLength(40);

            // Non-empty is the only rule applied to a name.
            firstNameValidator.AddInput(FirstName, new List<Validator<string>> { new StringNotEmptyValidator(StringResource.please_enter_the_required_information) });

            LastName = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.text_input_layout_last_name), FindViewById<OutlineEditTextPrimary>(Resource.Id.edit_text_last_name), null);
            LastName.Input.ImeOptions = ImeAction.None;
            LastName.SetMaxLength(40);

            lastNameValidator.AddInput(LastName, new List<Validator<string>> { new StringNotEmptyValidator(StringResource.please_enter_the_required_information) });

            btn_save = FindViewById<ButtonPrimary>(Resource.Id.btn_save);
            btn_save.Text = StringResource.save;
            btn_save.Click += OnSaveButtonClicked;

            // Runs last because it writes into the dropdown and inputs looked up above.
            PopulateFields();
        }

        /// <summary>
        /// Unhooks the save handler so the button no longer holds a reference to this activity
        /// after it is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            btn_save.FreeMemoryLeeks();
            btn_save.Click -= OnSaveButtonClicked;
            btn_save = null;
        }


        /// <summary>
        /// A stored title is shown only if it exactly matches one of Titles(). For example, "Dr" is
        /// shown only when the list holds "Dr". A non-matching title leaves the dropdown as it was,
        /// and an empty title clears it. The names are copied as they are.
        /// </summary>
        private void PopulateFields()
        {
            if (!string.IsNullOrWhiteSpace(MyAccountDetails.Instance.Title))
            {
                string titleValue = PersonalDetailsHelper.Titles().Where(x => x.Equals(MyAccountDetails.Instance.Title)).FirstOrDefault();
                if (titleValue != null)
                {
                    dropdown_title.SetText(titleValue, false);
                }
            }
            else
            {
                dropdown_title.SetText(string.Empty, false);
            }
            FirstName.Input.Text = MyAccountDetails.Instance.FirstName;
            LastName.Input.Text = MyAccountDetails.Instance.LastName;
        }

        /// <summary>
        /// The four checks are separate ifs, so each object is tested against every type. JavaCast
        /// turns the Java handle into the managed wrapper.
        /// </summary>
        public void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is ApiStatusLiveData)
            {
                ApiStatusLiveData apiStatusData = (ApiStatusLiveData)p0.JavaCast<ApiStatusLiveData>();

                if (apiStatusData != null)
                {
                    UpdateLoadingDialogStatus(apiStatusData.ApiStatus);
                }
            }

            if (p0 is ApiResponseLiveData)
            {
                ApiResponseLiveData apiResponse = (ApiResponseLiveData)p0.JavaCast<ApiResponseLiveData>();
                // A null response falls into the error branch, where the generic error is tracked.
                if (apiResponse != null && apiResponse.IsSuccess)
                {
                    TooltipDialog.Show(this, StringResource.saved, StringResource.your_personal_details_have_);
                }
                else
                {
                    // The error text is compared case-insensitively with the no-connection message
                    // only to choose which analytics error to record. The dialog below shows the
                    // message either way.
                    if (apiResponse != null && apiResponse.ErrorMessage.Equals(StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase))
                    {
                        TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                        TealiumHelper.TrackError(this.Application, TealiumViewType.PersonalDetailsError.ErrorSomethingWentWrongNoInternetConnection);
                    }
                    else
                    {
                        TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                        TealiumHelper.TrackError(this.Application, TealiumViewType.PersonalDetailsError.ErrorSomethingWentWrong);
                    }
                    TooltipDialog dialogTryAgain = new TooltipDialog(this, StringResource.oops, apiResponse?.ErrorMessage);
                    // Retry calls SavePersonalDetailsAsync, not TrySavingPersonalDetailsAsync,
                    // which the save button uses. The try-again event is tracked only after the
                    // await completes without throwing.
                    dialogTryAgain.AddPositiveButton(this, StringResource.try_again, async () =>
                    {
                        try
                        {
                            await viewModel.SavePersonalDetailsAsync();

                            if (apiResponse?.ErrorMessage != null && apiResponse.ErrorMessage.Equals(StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase))
                            {
                                TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                                TealiumHelper.TrackEvent(this.Application, TealiumViewType.PersonalDetailsError.TryAgainInternetConnectionDroppedEvent);
                            }
                            else
                            {
                                TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                                TealiumHelper.TrackEvent(this.Application, TealiumViewType.PersonalDetailsError.TryAgainEvent);
                            }
                        }
                        catch (UnauthorisedException)
                        {
                            LogUserOut(this);
                        }
                    });

                    dialogTryAgain.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                        TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                        TealiumHelper.TrackEvent(this.Application, TealiumViewType.PersonalDetailsError.CancelEvent);
                    });
                    dialogTryAgain.Show();
                }
            }
            // A request whose ValidateForm is false is ignored.
            if (p0 is FormValidationRequestLiveData)
            {
                FormValidationRequestLiveData formValidationRequestData = (FormValidationRequestLiveData)p0.JavaCast<FormValidationRequestLiveData>();

                if (formValidationRequestData != null && formValidationRequestData.ValidateForm)
                {
                    ValidateAllFields();
                }
            }
            // Refreshed details update the shared singleton but do not rewrite the form fields.
            if (p0 is MyAccountDetails)
            {
                MyAccountDetails details = (MyAccountDetails)p0.JavaCast<MyAccountDetails>();

                if (details != null)
                {
                    UpdatePersonalDetails(details);
                }
            }
        }

        /// <summary>
        /// Copies email and names into the singleton that PopulateFields, OnBackClicked and the
        /// save comparison read from. The title is kept only if it matches one of Titles(),
        /// otherwise it is stored as empty. For example, "Dr" is kept when listed, while "XYZ" or
        /// null becomes "".
        /// </summary>
        private void UpdatePersonalDetails(MyAccountDetails details)
        {
            MyAccountDetails.Instance.Email = details.Email;
            MyAccountDetails.Instance.FirstName = details.FirstName;
            MyAccountDetails.Instance.LastName = details.LastName;
            string title = PersonalDetailsHelper.Titles().Where(x => x.Equals(details.Title)).FirstOrDefault();
            if (!string.IsNullOrEmpty(title))
            {
                MyAccountDetails.Instance.Title = title;
            }
            else
            {
                MyAccountDetails.Instance.Title = string.Empty;
            }

            // The first name is also stored in the key chain under "UserFirstName".
            KeyChainHelper keyChainHelper = new KeyChainHelper();
            keyChainHelper.AddKeyChainValue("UserFirstName", details.FirstName);
        }

        /// <summary>
        /// A title is required only when the singleton already has one. With a saved "Mr" and an
        /// empty dropdown, the title shows an error and the form is reported invalid. With no saved
        /// title, only the two names decide.
        /// </summary>
        private void ValidateAllFields()
        {
            if (!string.IsNullOrWhiteSpace(MyAccountDetails.Instance.Title) && string.IsNullOrWhiteSpace(dropdown_title.Text))
            {
                // The error view is looked up inside the title layout so its style can be set
                // before the error text appears.
                TextView textViewError = text_input_layout_title.FindViewById<TextView>(Resource.Id.textinput_error);
                FontHelper.SetStyle(this, textViewError, string.Empty, FontSizeType.Regular, FontFaceType.Regular, ColorHelper.DarkRedHexD31820);
                text_input_layout_title.Error = StringResource.please_enter_the_required_information;
            }

            // Both validators run before IsValid is read, because IsValid is checked right after.
            firstNameValidator.Validate();
            lastNameValidator.Validate();

            // Missing names are tracked as a single analytics error, whichever field failed.
            if (!firstNameValidator.IsValid || !lastNameValidator.IsValid)
            {
                TealiumHelper.TrackView(this.Application, TealiumViewType.PersonalDetailsError);
                TealiumHelper.TrackError(this.Application, TealiumViewType.PersonalDetailsError.ErrorEnterRequiredInformation);
            }

            if (!string.IsNullOrWhiteSpace(MyAccountDetails.Instance.Title))
            {
                bool result = !string.IsNullOrWhiteSpace(dropdown_title.Text) && firstNameValidator.IsValid && lastNameValidator.IsValid;
                viewModel.SetFormValid(result);
            }
            else
            {
                viewModel.SetFormValid(firstNameValidator.IsValid && lastNameValidator.IsValid);
            }
        }

        /// <summary>
        /// Copies only the names. The caller sets the title separately.
        /// </summary>
        private void PopulateRequestModel()
        {
            viewModel.reqModel.FirstName = FirstName.Input.Text;
            viewModel.reqModel.LastName = LastName.Input.Text;
        }

        /// <summary>
        /// Any pick clears an earlier title error. A position of -1 sets no text.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            text_input_layout_title.Error = null;
            if (position > -1)
            {
                dropdown_title.SetText(PersonalDetailsHelper.Titles()[position], false);
            }
        }

        /// <summary>
        /// The comparison ignores case. If the stored name is "Smith" and the field holds "smith",
        /// back leaves without the leave dialog, while the case-sensitive check in
        /// OnSaveButtonClicked would treat the same edit as a change to save.
        /// </summary>
        public override void OnBackClicked()
        {
            if (!MyAccountDetails.Instance.Title.Equals(dropdown_title.Text, StringComparison.OrdinalIgnoreCase)
                       || !MyAccountDetails.Instance.FirstName.Equals(FirstName.Input.Text, StringComparison.OrdinalIgnoreCase)
                       || !MyAccountDetails.Instance.LastName.Equals(LastName.Input.Text, StringComparison.OrdinalIgnoreCase))
            {
                ShowLeaveDialog();
            }
            else
            {
                base.OnBackClicked();
            }
        }

        private async void OnSaveButtonClicked(object sender, EventArgs e)
        {
            // The save tap is tracked before any validation or comparison.
            TealiumHelper.TrackEvent(this.Application, TealiumViewType.PersonalDetails.SavePersonalDetailsEvent);

            firstNameValidator.Validate();
            lastNameValidator.Validate();

            // Uses ordinal, case-sensitive comparison. With a stored FirstName of "Ann" and a
            // field holding "ann", this counts as a change and a save is attempted. When all three
            // match, the screen closes without any network call.
            if (MyAccountDetails.Instance.Title != dropdown_title.Text
                || MyAccountDetails.Instance.FirstName != FirstName.Input.Text
                || MyAccountDetails.Instance.LastName != LastName.Input.Text)
            {
                PopulateRequestModel();
                // The title comes straight from the dropdown text, which is either empty or one of
                // the listed titles.
                viewModel.reqModel.Title = dropdown_title.Text;
                try
                {
                    // Only UnauthorisedException is caught here, and it leads to a logout.
                    await viewModel.TrySavingPersonalDetailsAsync();
                }
                catch (UnauthorisedException)
                {
                    LogUserOut(this);
                }
            }
            else
            {
                Finish();
            }
        }
    }
}
