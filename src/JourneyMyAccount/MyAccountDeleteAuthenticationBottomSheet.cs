/*
 * Runs the password check that must pass before a user's account is deleted, shown as a
 * full-height bottom sheet. OnCreate gets a DeleteAccountViewModel and registers this fragment as
 * the observer of its three LiveData streams. OnCreateView builds the form, the non-empty password
 * validator and the forgotten-password links. A delete tap copies the password into the view
 * model's request and starts the call. The outcome comes back through OnChanged: success dismisses
 * the sheet and logs the user out, and failure shows a retry dialog. An UnauthorisedException on
 * either call path also logs the user out.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Renderscripts;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using Java.Lang;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using SelveTor.Droid.Registration.ViewModels;
using Sentry;
using static Android.Views.View;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// The fragment implements IObserver so that one instance receives every LiveData change and
    /// can branch on the payload's type in OnChanged.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class MyAccountDeleteAuthenticationBottomSheet : BottomSheetDialogFragment, IObserver
    {
        /// <summary>
        /// Holds the root inflated in OnCreateView, which is also what that method returns.
        /// </summary>
        private View view;

        /// <summary>
        /// Sized in OnCreateView to the height from DeviceHelper.GetHeight so the sheet's content
        /// fills that height.
        /// </summary>
        private LinearLayout ll_root;

        private ButtonPrimary btnDelete;
        private ImageView imageviewForgotPassword;
        /// <summary>
        /// Pairs the TextInputLayout with its edit text; its text is read on delete and close and
        /// cleared by ClearField.
        /// </summary>
        private MaterialTextInput Password { get; set; }
        /// <summary>
        /// Carries a single rule, that the password is non-empty; IsValid is read only after
        /// Validate has run.
        /// </summary>
        private InputValidator passwordValidator;
        /// <summary>
        /// Scoped to this fragment; its reqModel carries the password into the delete request.
        /// </summary>
        private DeleteAccountViewModel viewModel;
        private TextviewPrimary tv_close_link;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The as cast yields null if the provider returns another type, which is why the
            // Observe calls below use ?.
            viewModel = new ViewModelProvider(this).Get(Class.FromType(typeof(DeleteAccountViewModel))) as DeleteAccountViewModel;

            // Passing this as both lifecycle owner and observer ties each subscription to the
            // fragment's lifecycle.
            viewModel?.GetApiStatus().Observe(this, this);
            viewModel?.GetApiResponse().Observe(this, this);
            viewModel?.GetFormValidationRequest().Observe(this, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the dialog attaches the returned view itself.
            view = inflater.Inflate(Resource.Layout.my_account_authentication_dialog, container, false);
            tv_close_link = view.FindViewById<TextviewPrimary>(Resource.Id.tvCloseButton);

            FontHelper.SetStyle(Activity, tv_close_link, StringResource.close, FontSizeType.Ratio1point125, FontFaceType.Regular, ColorHelper.RedHexD40918);
            tv_close_link.Click += OnCloseBtnClicked;
            ll_root = view.FindViewById<LinearLayout>(Resource.Id.ll_root);
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));
            ll_root.LayoutParameters = layoutParams;
            ll_root.SetBackgroundColor(Library.SelveTor.Shared.Helper.ColorHelper.WhiteHexFFFFFF);

            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tvDeletePage_Title1), StringResource.password, FontSizeType.Ratio2, FontFaceType.SemiBold, ColorHelper.BlackHex000000);
            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tvDeletePage_AboutDec), StringResource.enter_your_password_to_delete, FontSizeType.Ratio1point125, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tvDeletePage_EmailLabel), StringResource.email, FontSizeType.Ratio1point125, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // Shows the email held in MyAccountDetails.Instance rather than a resource string.
            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tvDeletePage_Email), MyAccountDetails.Instance.Email, FontSizeType.Ratio1point125, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(Activity, view.FindViewById<TextviewPrimary>(Resource.Id.tvPasswordLabel), StringResource.password, FontSizeType.Ratio1point125, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            Password = new MaterialTextInput(view.FindViewById<TextInputLayout>(Resource.Id.PasswordWrapper), view.FindViewById<TextInputEditText>(Resource.Id.PasswordEdit), null);
            // The keyboard shows a Done action; deletion still starts only from the delete button.
            Password.Input.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

            passwordValidator = new InputValidator();

            Password.Input.FocusChange += Password_FocusChange;
            // Emptiness is the only local check, so whether the password is correct is decided by
            // the response handled in OnChanged.
            passwordValidator.AddInput(Password,
                new StringNotEmptyValidator(StringResource.please_enter_the_required_information));

            var recoverPassword = view.FindViewById<TextviewPrimary>(Resource.Id.forgotPasswordTextView);
            // The forgotten-password text becomes an underlined, bold link calling
            // RecoverPassword; the image below calls the same method.
            recoverPassword.SetTextLink(StringResource.forgotten_password,
                ColorHelper.RedHexD40918,
                ColorHelper.WarmRedHexB70D12,
                RecoverPassword,
                size: FontSizeType.Ratio1point125,
                isUnderlined: true, isBoldFontFace: true);
            imageviewForgotPassword = view.FindViewById<ImageView>(Resource.Id.imageviewForgotPassword);
            imageviewForgotPassword.Click += onImageViewForgotPasswordClicked;

            btnDelete = view.FindViewById<ButtonPrimary>(Resource.Id.btn_Delete);
            btnDelete.Text = StringResource.delete;
            btnDelete.Click += onDeleteClicked;

            // The sheet opens expanded, cannot be collapsed, dragged or cancelled by back or
            // outside touch, so the close link is the way out.
            if (Dialog is BottomSheetDialog dialog)
            {
                dialog.Behavior.SkipCollapsed = true;
                dialog.Behavior.State = BottomSheetBehavior.StateExpanded;
                dialog.SetCancelable(false);
                dialog.Behavior.Draggable = false;
            }

            // Clearing here makes every new view start with an empty field and the end icon
            // hidden.
            ClearField();
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The keyboard is shown on every resume, focused on the password field.
            KeyboardHelper.Show(Activity, Password.Input);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // These detach the click handlers attached in OnCreateView.
            btnDelete.Click -= onDeleteClicked;
            imageviewForgotPassword.Click -= onImageViewForgotPasswordClicked;
            tv_close_link.Click -= OnCloseBtnClicked;
        }

        private void OnCloseBtnClicked(object sender, EventArgs e)
        {
            // A confirmation appears only when something has been typed; an empty field closes at
            // once.
            if (!string.IsNullOrEmpty(Password.Input.Text))
            {
                TooltipDialog dlg = new TooltipDialog(Context, StringResource.leave_without_saving, StringResource.if_you_leave_your_)
                {
                };
                dlg.AddPositiveButton(Context, StringResource.leave, () =>
                {
                    DismissView();
                });
                // Continue editing has no action of its own and leaves the sheet as it is.
                dlg.AddNegativeButton(Context, StringResource.continue_editing, () =>
                {
                });
                dlg.Show();
            }
            else
            {
                DismissView();
            }
        }

        /// <summary>
        /// Tracks the close event, then hides the keyboard and clears the field before Dismiss
        /// removes the sheet.
        /// </summary>
        private void DismissView()
        {
            if(Android.App.Application.Context is App app)
            {
                app.TrackEvent(TealiumViewType.DeleteAccountAuthentication.CloseEvent);
            }
            HideKeyboard();
            ClearField();
            Dismiss();
        }

        private void onImageViewForgotPasswordClicked(object sender, EventArgs e)
        {
            RecoverPassword();
        }

        /// <summary>
        /// The delete event is tracked before validation, so taps with an empty password are
        /// counted too.
        /// </summary>
        private async void onDeleteClicked(object sender, EventArgs e)
        {
            if (Android.App.Application.Context is App app)
            {
                app.TrackEvent(TealiumViewType.DeleteAccountAuthentication.DeleteEvent);
            }
            HideKeyboard();
            passwordValidator.Validate();
            if (passwordValidator.IsValid)
            {
                // The result is not returned here; it arrives through the LiveData handled in
                // OnChanged.
                viewModel.reqModel.Password = Password.Input.Text;

                try
                {
                    await viewModel.TryDeletingAccountAsync();
                }
                catch (UnauthorisedException)
                {
                    // An unauthorised response logs the user out through the host BaseActivity.
                    if (RequireActivity() is BaseActivity baseActivity)
                    {
                        baseActivity.LogUserOut(Activity);
                    }
                }
            }
        }

        /// <summary>
        /// Focus shows the end icon and moves the caret after the last character, e.g. to position
        /// 5 for "abcde"; losing focus hides the icon only when the field is empty.
        /// </summary>
        private void Password_FocusChange(object sender, FocusChangeEventArgs e)
        {
            if (sender is TextInputEditText textInputEditText)
            {
                if (textInputEditText.HasFocus)
                {
                    Password.SetEndIconDrawable(Resource.Drawable.edittext_timeset_unselect);
                    if (Password.Input.Text.Length > 0)
                        Password.Input.SetSelection(Password.Input.Text.Length);
                }
                else
                {
                    if (string.IsNullOrEmpty(Password.Input.Text))
                    {
                        Password.HideEndIconDrawable();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the text and hides the end icon.
        /// </summary>
        private void ClearField()
        {
            Password.Input.Text = "";
            Password.HideEndIconDrawable();
        }

        /// <summary>
        /// Opens the forgotten-password URL with parameters appended in the external browser; the
        /// follow-up tooltip appears only when the open reports success.
        /// </summary>
        private void RecoverPassword()
        {
            HideKeyboard();

            var link = UrlStringResource.forgot_password;
            var url = LinkHelper.AppendUrlParameters(link);
            var success = LinkHelper.BrowserOpenAsync(url, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External);

            if (success)
            {
                TooltipDialog.Show(Activity, null, StringResource.please_make_sure_your_device_has_, null, null);
            }
        }

        private void HideKeyboard()
        {
            try
            {
                // A failure here, for example a missing context or window token, is reported to
                // Sentry and never thrown.
                InputMethodManager imm = (InputMethodManager) Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(View.WindowToken, 0);
            }
            catch (System.Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(HideKeyboard));
            }
        }

        /// <summary>
        /// The static flag on MainLandingPageActivity is set before logging out.
        /// </summary>
        private void DeleteAccount()
        {
            MainLandingPageActivity.ShowAccountDeletionDialog = true;

            if (RequireActivity() is BaseActivity activity)
                activity.LogUserOut(Activity);
        }

        /// <summary>
        /// The three type checks are independent, so each payload is matched against all of them in
        /// turn.
        /// </summary>
        public void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is ApiStatusLiveData apiStatusLiveData)
            {
                if (apiStatusLiveData is ApiStatusLiveData)
                {
                    // Loading status is forwarded only when the host is MyAccountDeleteActivity;
                    // otherwise it is dropped.
                    if (Activity is MyAccountDeleteActivity loyaltyPlanActivity)
                    {
                        loyaltyPlanActivity.UpdateLoadingDialogStatus(apiStatusLiveData.ApiStatus);
                    }
                }
            }

            if (p0 is ApiResponseLiveData apiResponseLiveData)
            {
                if (apiResponseLiveData.IsSuccess)
                {
                    // The sheet is dismissed before the logout starts.
                    Dismiss();
                    DeleteAccount();
                }
                else
                {
                    var errorMessage = apiResponseLiveData.ErrorMessage;
                    // The server's current-password message is swapped for the shorter wording and
                    // logged as a tracked view and error.
                    if (errorMessage.Equals(StringResource.your_current_password_does_not_match_our_records))
                    {
                        errorMessage = StringResource.your_password_does_not_match_our_records;

                        if (Android.App.Application.Context is App app)
                        {
                            app.TrackView(TealiumViewType.DeleteAccountAuthenticationError);
                            app.TrackError(TealiumViewType.DeleteAccountAuthenticationError.ErrorYourPasswordDoesNotMatch);
                        }
                    }
                    var dlg = new TooltipDialog(Activity, StringResource.oops, errorMessage);

                    dlg.AddPositiveButton(Activity,
                        StringResource.try_again,
                        async () =>
                        {
                            // For any error other than a wrong password, Try again resends through
                            // DeleteAccountAsync with the existing request; for a wrong password
                            // it only tracks the tap, leaving the user to retype.
                            if (!errorMessage.Equals(StringResource.your_password_does_not_match_our_records))
                            {
                                try
                                {
                                    await viewModel.DeleteAccountAsync();
                                }
                                catch (UnauthorisedException)
                                {
                                    if (RequireActivity() is BaseActivity activity)
                                    {
                                        activity.LogUserOut(Activity);
                                    }
                                }
                            }
                            else
                            {
                                if (Android.App.Application.Context is App app)
                                {
                                    app.TrackView(TealiumViewType.DeleteAccountAuthenticationError);
                                    app.TrackEvent(TealiumViewType.DeleteAccountAuthenticationError.TryAgainEvent);
                                }
                            }
                        }
                    );

                    // Cancel is offered only for errors other than a wrong password, where Try
                    // again is the single choice.
                    if (!errorMessage.Equals(StringResource.your_password_does_not_match_our_records))
                    {
                        dlg.AddNegativeButton(Activity, StringResource.cancel, () =>
                        {
                        }
                      );
                    }
                    dlg.Show();
                }
            }

            if (p0 is FormValidationRequestLiveData formValidationRequestLiveData)
            {
                // The view model asks the fragment to validate, and the answer goes back through
                // SetFormValid in ValidateFields.
                if (formValidationRequestLiveData.ValidateForm)
                {
                    ValidateFields();
                }
            }
        }

        /// <summary>
        /// Runs the validator, hides the field's error drawable when the password is empty, and
        /// reports IsValid to the view model.
        /// </summary>
        private void ValidateFields()
        {
            passwordValidator.Validate();
            if (!passwordValidator.IsValid)
            {
                Password.HideErrorDrawable();
            }

            viewModel.SetFormValid(passwordValidator.IsValid);
        }
    }
}
