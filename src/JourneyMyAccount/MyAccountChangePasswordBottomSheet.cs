/*
 * Runs a full-height bottom sheet where the user enters their current and a new password and saves
 * the change. The two inputs each have an empty-check validator, and the new password's rule
 * checks come from the activity-scoped view model's Content, which is fed on each keystroke. The
 * sheet observes three LiveData streams from that view model: API status drives the host
 * activity's loading dialog, the API response either closes the sheet with a confirmation or shows
 * an error dialog, and a validation request runs the same checks as Save. Save validates, rejects
 * a new password identical to the current one, then fills the view model's request model and
 * starts the change. Close asks for confirmation whenever either field holds text.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Icu.Text;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text.Format;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using Java.Util;
using Java.Util.Logging;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using Microsoft.Maui.ApplicationModel;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.MyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using System;
using static Android.Views.View;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Implements IObserver so the fragment itself can be passed as the observer for all three
    /// LiveData streams; OnChanged then tells them apart by runtime type.
    /// </summary>
    public class MyAccountChangePasswordBottomSheet : BottomSheetDialogFragment, AndroidX.Lifecycle.IObserver
    {
        /// <summary>
        /// Pairs the layout with its edit text. It is assigned in OnCreateView and stays null
        /// before that, which is why ClearFields checks for null.
        /// </summary>
        public MaterialTextInput NewPassword { get; private set; }
        public MaterialTextInput CurrentPassword { get; private set; }

        /// <summary>
        /// Obtained through a ViewModelProvider keyed on the activity, so it lives as long as the
        /// activity rather than this sheet.
        /// </summary>
        PasswordValidationViewModel viewModel;
        /// <summary>
        /// Each validator holds one input with only a not-empty rule. Password strength for the new
        /// password is judged separately through viewModel.Content.IsPasswordValid.
        /// </summary>
        InputValidator currentPasswordValidator;
        InputValidator newPasswordValidator;
        /// <summary>
        /// Kept so ShowPasswordValidationFragment can find the container after inflation.
        /// </summary>
        View view;

        /// <summary>
        /// Used to detect an existing child fragment, so a recreated sheet does not add a second
        /// one.
        /// </summary>
        private readonly string PasswordValidationFragmentTag = "password_validation_fragment";


        ButtonPrimary btn_Save;
        TextviewPrimary tv_close_link;
        ImageView iv_forgot_password;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The cast yields null if the provider returns another type, and then nothing is
            // observed.
            viewModel = new AndroidX.Lifecycle.ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(PasswordValidationViewModel))) as PasswordValidationViewModel;
            // The fragment is passed as lifecycle owner, so these observers follow the fragment's
            // lifecycle rather than its view's.
            viewModel?.GetApiStatus().Observe(this, this);
            viewModel?.GetApiResponse().Observe(this, this);
            viewModel?.GetFormValidationRequest().Observe(this, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog fragment attaches the returned view itself.
            view = inflater.Inflate(Resource.Layout.my_account_change_password_bottom_sheet_layout, container, false);
            tv_close_link = view.FindViewById<TextviewPrimary>(Resource.Id.tv_close_link);
            tv_close_link.SetStyle(Activity, StringResource.close, FontSizeType.Large, FontFaceType.Regular, ColorHelper.RedHexD40918);
            tv_close_link.Click += OnCloseBtnClicked;

            var LinearLayout_Password = (View)view.FindViewById<LinearLayout>(Resource.Id.linearLayout_Password);
            // Height is set to the value from DeviceHelper.GetHeight so the content fills the
            // expanded sheet.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));
            LinearLayout_Password.LayoutParameters = layoutParams;
            LinearLayout_Password.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            // A clickable container that is focusable in touch mode takes focus when blank space
            // is tapped. That pulls focus off a password field and fires its focus handler, which
            // hides the keyboard.
            LinearLayout_Password.Clickable = true;
            LinearLayout_Password.Focusable = true;
            LinearLayout_Password.FocusableInTouchMode = true;

            var LinearLayout_PasswordTitle = (View)view.FindViewById<LinearLayout>(Resource.Id.linearLayout_PasswordTitle);
            LinearLayout_PasswordTitle.Clickable = true;
            LinearLayout_PasswordTitle.Focusable = true;
            LinearLayout_PasswordTitle.FocusableInTouchMode = true;

            var tv_password = view.FindViewById<TextviewPrimary>(Resource.Id.tv_password);
            tv_password.SetStyle(Activity, StringResource.password, FontSizeType.Heading, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            TextviewPrimary required_label = view.FindViewById<TextviewPrimary>(Resource.Id.required_label);
            // The empty text is replaced straight away by TextFormatted, which adds the red
            // asterisk prefix; SetStyle here only applies font and colour.
            required_label.SetStyle(Activity, "", FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            required_label.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.required_fields, ColorHelper.RedHexD40918);

            TextviewPrimary currentpassword = view.FindViewById<TextviewPrimary>(Resource.Id.current_password);
            currentpassword.SetStyle(Activity, "", FontSizeType.Large, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            currentpassword.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.current_password, ColorHelper.RedHexD40918);

            CurrentPassword = new MaterialTextInput
            (
                view.FindViewById<TextInputLayout>(Resource.Id.current_password_materialTextInput),
                view.FindViewById<TextInputEditText>(Resource.Id.current_password_textInput)
            );
            CurrentPassword.Input.ImeOptions = ImeAction.None;
            CurrentPassword.Input.FocusChange += CurrentPassword_FocusChange;
            currentPasswordValidator = new InputValidator();
            currentPasswordValidator.AddInput(CurrentPassword, new StringNotEmptyValidator(StringResource.please_enter_the_required_information));

            // The text link and the iv_forgot_password image both end up in ForgotPasswordClick.
            view.FindViewById<TextviewPrimary>(Resource.Id.forgotten_password).SetTextLink(StringResource.forgotten_password, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, ForgotPasswordClick, FontSizeType.Small);

            NewPassword = new MaterialTextInput
            (
                view.FindViewById<TextInputLayout>(Resource.Id.new_password_materialTextInput),
                view.FindViewById<TextInputEditText>(Resource.Id.new_password_textInput)
            );
            NewPassword.Input.ImeOptions = ImeAction.None;
            // Feeds the new password to the view model as it is typed; see
            // NewPassword_PropertyChanged for why only focused edits count.
            NewPassword.PropertyChanged += NewPassword_PropertyChanged;
            NewPassword.Input.FocusChange += NewPassword_FocusChange;
            newPasswordValidator = new InputValidator();
            newPasswordValidator.AddInput(NewPassword, new StringNotEmptyValidator(StringResource.make_sure_your_password_contains_all_));

            iv_forgot_password = view.FindViewById<ImageView>(Resource.Id.iv_forgot_password);
            iv_forgot_password.Click += OnForgotPasswordClicked;

            TextviewPrimary password_style = view.FindViewById<TextviewPrimary>(Resource.Id.new_password);
            password_style.SetStyle(Activity, "", FontSizeType.Large, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            password_style.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.new_password, ColorHelper.RedHexD40918);

            btn_Save = view.FindViewById<ButtonPrimary>(Resource.Id.btn_Save);
            btn_Save.Text = StringResource.save;
            btn_Save.Click += OnSaveClicked;

            // Adds the child fragment into container_password_validation, which needs the view
            // field set above.
            ShowPasswordValidationFragment();

            // The dialog already exists when OnCreateView runs. The sheet opens fully expanded,
            // skips the collapsed state, cannot be dragged, and its dialog is set non-cancelable,
            // so the Close link and a successful save are the intended ways out.
            if (Dialog is BottomSheetDialog bottomSheetDialog)
            {
                bottomSheetDialog.Behavior.SkipCollapsed = true;
                bottomSheetDialog.Behavior.State = BottomSheetBehavior.StateExpanded;
                bottomSheetDialog.SetCancelable(false);
                bottomSheetDialog.Behavior.Draggable = false;
            }
            // Every new view starts with empty fields and view model password state reset to
            // empty. Focus then goes to the current password with the keyboard shown.
            ClearFields();
            CurrentPassword.Input.RequestFocus();
            KeyboardHelper.Show(Activity, CurrentPassword.Input);

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Only the three click handlers are unsubscribed here.
            btn_Save.Click -= OnSaveClicked;
            tv_close_link.Click -= OnCloseBtnClicked;
            iv_forgot_password.Click -= OnForgotPasswordClicked;
        }

        private void ShowPasswordValidationFragment()
        {
            // Returning early keeps a restored or repeated view creation from stacking a second
            // validation fragment under the same tag.
            if (ChildFragmentManager.FindFragmentByTag(PasswordValidationFragmentTag) != null)
                return;
            var transaction = ChildFragmentManager.BeginTransaction();
            // Added by tag into the layout's container, only when no fragment with that tag
            // exists yet.
            transaction.Add(view.FindViewById<FrameLayout>(Resource.Id.container_password_validation).Id, new PasswordValidationFragment<PasswordValidationViewModel>(), PasswordValidationFragmentTag);
            transaction.Commit();
        }

        /// <summary>
        /// Only edits made while the field has focus reach the view model, so programmatic changes
        /// such as ClearFields on an unfocused field pass through silently. ClearFields therefore
        /// calls PasswordChanged itself. SetValid resets the field on every keystroke so an earlier
        /// SetInvalid message does not stay on screen.
        /// </summary>
        private void NewPassword_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MaterialTextInput materialTextInput && materialTextInput.Input.IsFocused)
            {
                viewModel.Content.PasswordChanged(materialTextInput.Input.Text);
                NewPassword.SetValid();
            }
        }

        /// <summary>
        /// Uses the fragment's root view window token. Any exception, for example with no context
        /// attached, goes to SentryAnalyticsHelper instead of propagating.
        /// </summary>
        private void HideKeyboard()
        {
            try
            {
                var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(View.WindowToken, 0);
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, "HideKeyboard");
            }
        }

        public void OnChanged(Java.Lang.Object p0)
        {
            // Updates are handled only while the sheet is at least started. The view model belongs
            // to the activity; LiveData keeps an update that arrives while the sheet is stopped and
            // hands it over when the sheet starts again.
            if (Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Started))
            {
                if (p0 is ApiStatusLiveData)
                {
                    // The status is passed to the host's loading dialog; if the host is not a
                    // ManageAccountActivity the update is dropped.
                    ApiStatusLiveData apiStatus = p0.JavaCast<ApiStatusLiveData>();
                    if (apiStatus != null)
                    {
                        (Activity as ManageAccountActivity)?.UpdateLoadingDialogStatus(apiStatus.ApiStatus);
                    }
                }

                if (p0 is ApiResponseLiveData)
                {
                    ApiResponseLiveData apiResponse = p0.JavaCast<ApiResponseLiveData>();
                    if (apiResponse != null && apiResponse.IsSuccess)
                    {
                        // Credentials are saved before ClearFields because ClearFields empties the
                        // very text being saved. The tooltip is shown on the activity, so it stays
                        // visible after Dismiss.
                        if (!string.IsNullOrEmpty(NewPassword.Input.Text))
                            (Activity as ManageAccountActivity)?.SaveCredentials(NewPassword.Input.Text);
                        ClearFields();
                        Dismiss();
                        TooltipDialog.Show(Activity, StringResource.saved, StringResource.your_password_has_been_updated);
                    }
                    else
                    {
                        // The wrong-current-password case is recognised only by comparing the
                        // error message text with the string resource. That case is tracked as its
                        // own analytics error.
                        if (apiResponse.ErrorMessage.Equals(StringResource.your_current_password_does_not_match_our_records))
                        {
                            if (Android.App.Application.Context is App app)
                            {
                                app.TrackView(TealiumViewType.ChangePasswordError);
                                app.TrackError(TealiumViewType.ChangePasswordError.ErrorCurrentPasswordDoesNotMatch);
                            }
                        }
                        TooltipDialog dialog = new TooltipDialog(Activity, StringResource.oops, apiResponse.ErrorMessage);
                        // Try again resends for any other error through ChangePasswordAsync, which
                        // relies on the request model filled earlier by OnSaveClicked. For a
                        // mismatched current password it only tracks the event and sends nothing,
                        // leaving the user to correct the field.
                        dialog.AddPositiveButton(Activity, StringResource.try_again, async () =>
                        {
                            if (!apiResponse.ErrorMessage.Equals(StringResource.your_current_password_does_not_match_our_records))
                            {
                                try
                                {
                                    await viewModel.ChangePasswordAsync();
                                }
                                catch (Library.SelveTor.Portable.Network.HttpClientRequest.UnauthorisedException)
                                {
                                    (RequireActivity() as BaseActivity)?.LogUserOut(Activity);
                                }
                            }
                            else
                            {
                                if (Android.App.Application.Context is App app)
                                {
                                    app.TrackView(TealiumViewType.ChangePasswordError);
                                    app.TrackEvent(TealiumViewType.ChangePasswordError.TryAgainEvent);
                                }
                            }
                        });

                        // Cancel is offered only for errors other than the mismatched current
                        // password; that dialog has just the Try again button.
                        if (!apiResponse.ErrorMessage.Equals(StringResource.your_current_password_does_not_match_our_records))
                            dialog.AddNegativeButton(Activity, StringResource.cancel, () => { });

                        dialog.Show();
                    }
                }

                if (p0 is FormValidationRequestLiveData)
                {
                    FormValidationRequestLiveData formValidationRequest = p0.JavaCast<FormValidationRequestLiveData>();
                    if (formValidationRequest != null && formValidationRequest.ValidateForm)
                    {
                        // Runs the same checks as Save and reports the outcome through
                        // viewModel.SetFormValid instead of sending a request.
                        ValidateAllFields();
                    }
                }
            }
        }

        /// <summary>
        /// Both validators run first so each field shows its own message. The form counts as valid
        /// only when all three checks pass; for example, a filled current password with an empty
        /// new password fails on newPasswordValidator.
        /// </summary>
        private void ValidateAllFields()
        {
            currentPasswordValidator.Validate();
            newPasswordValidator.Validate();
            if (!viewModel.Content.IsPasswordValid)
            {
                if (Android.App.Application.Context is App app)
                {
                    app.TrackView(TealiumViewType.ChangePasswordError);
                    app.TrackError(TealiumViewType.ChangePasswordError.ErrorPasswordMustContain);
                }

                NewPassword.SetInvalid(StringResource.make_sure_your_password_contains_all_);
            }
            viewModel.SetFormValid(currentPasswordValidator.IsValid && viewModel.Content.IsPasswordValid && newPasswordValidator.IsValid);
        }

        /// <summary>
        /// Safe to call before the inputs exist. After emptying the new password it pushes the
        /// empty text to the view model, because the PropertyChanged handler ignores changes made
        /// while the field is unfocused.
        /// </summary>
        private void ClearFields()
        {
            if (CurrentPassword != null && CurrentPassword.Input != null)
            {
                CurrentPassword.Input.Text = string.Empty;
                CurrentPassword.HideEndIconDrawable();
            }

            if (NewPassword != null && NewPassword.Input != null)
            {
                NewPassword.Input.Text = string.Empty;
                NewPassword.HideEndIconDrawable();
                viewModel.Content.PasswordChanged(NewPassword.Input.Text);
            }
        }

        /// <summary>
        /// On focus loss an empty field loses its end icon. The keyboard is hidden only if the
        /// current-password field has not just taken focus, so moving between the two fields keeps
        /// it open. On focus gain the strikethrough eye icon appears and the cursor moves to the
        /// end of any existing text.
        /// </summary>
        private void NewPassword_FocusChange(object sender, FocusChangeEventArgs e)
        {
            if (sender is TextInputEditText editText)
            {
                if (!editText.HasFocus)
                {
                    if (string.IsNullOrEmpty(NewPassword.Input.Text))
                    {
                        NewPassword.HideEndIconDrawable();
                    }

                    if (!CurrentPassword.Input.HasFocus)
                    {
                        HideKeyboard();
                    }
                }
                else
                {
                    NewPassword.SetEndIconDrawable(Resource.Drawable.ic_eyestrikethrough);
                    if (NewPassword.Input.Text.Length > 0)
                        NewPassword.Input.SetSelection(NewPassword.Input.Text.Length);
                }
            }
        }

        /// <summary>
        /// Mirror of NewPassword_FocusChange for the current password, checking the new-password
        /// field before hiding the keyboard.
        /// </summary>
        private void CurrentPassword_FocusChange(object sender, FocusChangeEventArgs e)
        {
            if (sender is TextInputEditText editText)
            {
                if (!editText.HasFocus)
                {
                    if (string.IsNullOrEmpty(CurrentPassword.Input.Text))
                    {
                        CurrentPassword.HideEndIconDrawable();
                    }

                    if (!(NewPassword.Input.HasFocus))
                    {
                        HideKeyboard();
                    }
                }
                else
                {
                    CurrentPassword.SetEndIconDrawable(Resource.Drawable.ic_eyestrikethrough);
                    if (CurrentPassword.Input.Text.Length > 0)
                        CurrentPassword.Input.SetSelection(CurrentPassword.Input.Text.Length);
                }
            }
        }

        /// <summary>
        /// Method for Forgot Password Click
        /// </summary>
        private void ForgotPasswordClick()
        {
            HideKeyboard();
            var url = UrlStringResource.forgot_password;
            // The forgot-password address gets its parameters from LinkHelper.AppendUrlParameters
            // and opens in an external browser.
            var launched = LinkHelper.BrowserOpenAsync(LinkHelper.AppendUrlParameters(url), BrowserLaunchMode.External);
            // The follow-up tooltip appears only when the launch reports success.
            if (launched)
            {
                TooltipDialog.Show(Activity, null, StringResource.please_make_sure_your_device_has_);
            }
        }

        /// <summary>
        /// Method for Save Click
        /// </summary>
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            HideKeyboard();
            
            // Analytics run before Validate, so they read the validator state left by the last
            // Validate call.
            if (Android.App.Application.Context is App app)
            {
                if (!viewModel.Content.IsPasswordValid || !newPasswordValidator.IsValid)
                {
                    app.TrackView(TealiumViewType.ChangePasswordError);
                    app.TrackEvent(TealiumViewType.ChangePasswordError.SaveEvent);
                }
                else
                {
                    app.TrackEvent(TealiumViewType.ChangePassword.SaveChangePasswordEvent);
                }
            }
            currentPasswordValidator.Validate();
            newPasswordValidator.Validate();
            // This marks the new password invalid when its strength rules or its empty check fail.
            // A failing current password shows its own message through its validator.
            if (!viewModel.Content.IsPasswordValid || !newPasswordValidator.IsValid)
            {
                if (Android.App.Application.Context is App test)
                {
                    test.TrackView(TealiumViewType.ChangePasswordError);
                    test.TrackError(TealiumViewType.ChangePasswordError.ErrorPasswordMustContain);
                }

                NewPassword.SetInvalid(StringResource.make_sure_your_password_contains_all_);
            }

            // The equality check is ordinal and case-sensitive: "Secret1!" and "secret1!" count as
            // different, and the request goes ahead.
            if (currentPasswordValidator.IsValid && viewModel.Content.IsPasswordValid && newPasswordValidator.IsValid)
            {
                //The new password cannot be the same as the current password
                if (string.Equals(CurrentPassword.Input.Text, NewPassword.Input.Text, StringComparison.Ordinal))
                    TooltipDialog.Show(Activity,
                       StringResource.oops,
                       StringResource.your_new_password_matches_,
                       null,
                       StringResource.try_again);
                else
                {
                    // The request model keeps these values, which the Try again path in OnChanged
                    // reuses.
                    viewModel.reqModel.CurrentPassword = CurrentPassword.Input.Text;
                    viewModel.reqModel.NewPassword = NewPassword.Input.Text;

                    try
                    {
                        // No result is read here; success and failure are handled when the
                        // response LiveData reaches OnChanged. An UnauthorisedException logs the
                        // user out instead.
                        await viewModel.TryChangingPasswordAsync();
                    }
                    catch (Library.SelveTor.Portable.Network.HttpClientRequest.UnauthorisedException)
                    {
                        (RequireActivity() as BaseActivity)?.LogUserOut(Activity);
                    }
                }
            }
        }

        /// <summary>
        /// Method for Close Link Click Event
        /// </summary>
        private void OnCloseBtnClicked(object sender, EventArgs e)
        {
            // Analytics record an error-flavoured close when the new password currently fails its
            // checks.
            HideKeyboard();
            if (Android.App.Application.Context is App app)
            {
                if (!viewModel.Content.IsPasswordValid || !newPasswordValidator.IsValid)
                {
                    app.TrackView(TealiumViewType.ChangePasswordError);
                    app.TrackEvent(TealiumViewType.ChangePasswordError.CloseEvent);
                }
                else
                {
                    app.TrackEvent(TealiumViewType.ChangePassword.CloseChangePasswordEvent);
                }
            }
            // Text that is only whitespace counts as empty, so the sheet closes without asking.
            // Leave clears the fields and dismisses, while Continue editing just closes the
            // prompt.
            if (!string.IsNullOrWhiteSpace(CurrentPassword.Input.Text) || !string.IsNullOrWhiteSpace(NewPassword.Input.Text))
            {
                TooltipDialog dialog = new TooltipDialog(Activity, StringResource.leave_without_saving, StringResource.if_you_leave_your_);
                dialog.AddPositiveButton(Activity, StringResource.leave, () =>
                {
                    ClearFields();
                    Dismiss();
                });
                dialog.AddNegativeButton(Activity, StringResource.continue_editing, () => { });
                dialog.Show();
            }
            else
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Click handler for the forgot-password image; it shares ForgotPasswordClick with the text
        /// link.
        /// </summary>
        private void OnForgotPasswordClicked(object sender, EventArgs e)
        {
            ForgotPasswordClick();
        }
    }
}
