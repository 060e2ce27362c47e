/*
 * Runs the login screen: it collects an email and password, pre-fills them from stored biometric
 * login details or from the Play services Credentials API, checks them locally and then sends an
 * HTTP login request. The request reports back through the INetworkAndHttpClient callbacks. After
 * a successful login the screen may save the credentials, store the details for biometrics, and
 * then show the biometric prompt, the push notification dialog or the home menu. The IsBiometrics
 * flag must be set before LogUserIn runs. It decides where the field values come from, whether the
 * password field is wiped after the request starts, and whether credentials are saved on success.
 * Local attempt and lock records in SqlLoginAttempt are read before the request and updated from
 * its outcome.
 */
using System;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Registration.Views;
using SelveTor.Droid.ArImages.Views;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.Notification;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Auth.Api.Credentials;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ApiUrls = Library.SelveTor.Portable.Network.ApiUrls;

namespace SelveTor.Droid.JourneyLogin
{
    /// <summary>
    /// The screen is locked to portrait, the keyboard starts hidden and the window pans instead of
    /// resizing when the keyboard opens.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class LoginActivity : BaseActivity, INetworkAndHttpClient<LoginResultModel>
    {

        /// <summary>
        /// Authenticate sets this to true when biometric login is enabled. It is cleared by the
        /// login button and by an unauthorised response to a biometric attempt. It switches
        /// LogUserIn between stored details and typed input, and Success skips saving credentials
        /// while it is set.
        /// </summary>
        private bool IsBiometrics;
        private LinearLayout liner_layout_root;
        private ButtonPrimary button_loggin;
        /// <summary>
        /// Success uses this to update the last tracked number on a background task.
        /// </summary>
        private AnonLastTrackedService trackedService = new AnonLastTrackedService();

        private BiometricService biometricsService;
        /// <summary>
        /// Authenticate creates this lazily, and only on the non-biometric path, so it stays null
        /// when biometric login is enabled. Success saves credentials only when it is non-null.
        /// </summary>
        private CredentialsClient credentialsClient;
        /// <summary>
        /// Holds the last credential that was retrieved or saved. UnauthorisedRequest deletes it
        /// from the credentials client after a failed manual login.
        /// </summary>
        private Credential storedCredentials;

        /// <summary>
        /// Request codes that OnActivityResult matches. The listener below passes
        /// SelectCredentialsCode when it launches the credential picker.
        /// </summary>
        private const int SaveCredentialsCode = 555;
        private const int SelectCredentialsCode = 444;

        /// <summary>
        /// This static flag is set outside this class and is read and reset in OnBackClicked.
        /// </summary>
        public static bool BackButtonReturnsToMainLandingPage;

        /// <summary>
        /// Set by an HTTP 500 and cleared by Success. A 429 that comes after a 500 then gets its
        /// own message instead of the generic handling.
        /// </summary>
        private bool hasReceived500LoginError;

        MaterialTextInput email { get; set; }
        MaterialTextInput password { get; set; }

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Login;

        //Run first
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set view
            base.OnCreate(savedInstanceState);
            // The layout must be set before any FindViewById call below, or those calls find
            // nothing.
            SetContentView(Resource.Layout.Login_Layout);
            //Initialization

            biometricsService = new BiometricService(this);
            // A successful biometric check logs in directly. IsBiometrics is already true at that
            // point because Authenticate set it before starting the prompt.
            biometricsService.AuthSuceededAction = LogUserIn;


            // Expired locks are removed first, so the IsAccountLocked check in LogUserIn only sees
            // locks that are still active.
            new SqlLoginAttempt().RemoveAllAccountsWithExpiredLocks();

            new CustomToolbar(this, StringResource.log_in);

            liner_layout_root = FindViewById<LinearLayout>(Resource.Id.liner_layout_root);
            liner_layout_root.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            // Touching the background removes focus from the fields and hides the keyboard.
            liner_layout_root.Touch += LinerRoot_Touch;

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_input_email_label), StringResource.email);

            email = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.text_input_email_container),FindViewById<TextInputEditText>(Resource.Id.text_input_email_edit));
            email.SetCursorColor(ColorHelper.RedHexD40918);
            // The email field starts without an error. Email_PropertyChanged clears errors again
            // later.
            SetEmailNormalState();

            
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_input_password_label), StringResource.password);
            // Once the user types into a field, its error state is cleared again.
            email.PropertyChanged += Email_PropertyChanged;

            password = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.text_input_password_container), FindViewById<TextInputEditText>(Resource.Id.text_input_password_edit));
            password.SetCursorColor(ColorHelper.RedHexD40918);

            // Focus changes show or hide the clear icon at the end of the password field.
            password.Input.FocusChange += Password_FocusChange;
            password.PropertyChanged += Password_PropertyChanged;

            SetPasswordNormalState();

            FindViewById<TextviewPrimary>(Resource.Id.text_input_forgotten_label).SetTextLink(StringResource.forgotten_password, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12,
            RecoverPassword, FontSizeType.Size18);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_input_subject_to_label), StringResource.subject_to);
            FindViewById<TextviewPrimary>(Resource.Id.text_input_terms_label).SetTextLink(StringResource.app_terms_of_use, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12,
            OpenTermsAndConditions);

            // Keep-me-logged-in is forced to true every time this screen is created.
            PreferencesHelper.SetKeepMeLoggedIn(this, true);

            //Loggin OnClick button and text
            button_loggin = FindViewById<ButtonPrimary>(Resource.Id.activity_login_button_login);
            button_loggin.Text = StringResource.log_in;
            button_loggin.Click += LogIn_Clicked;

            // Pre-fills the email from the stored biometric details. A null becomes an empty
            // string, so the Trim calls in LogUserIn do not fail.
            email.Value = BiometricsHelper.GetEmail(this) ?? string.Empty;
            Authenticate();
            ClearFocus();

        }


        /// <summary>
        /// Starts the biometric prompt when biometric login is enabled. Otherwise it asks the
        /// credentials client for a saved password login. Because the client is checked for null,
        /// that request is made at most once for each activity instance. A later call, such as
        /// after the enrolment prompt is declined, does nothing on this path.
        /// </summary>
        private void Authenticate()
        {
            if (BiometricsHelper.IsEnableLoginWithBiometrics(this))
            {
                IsBiometrics = true;

                biometricsService.Authenticate();
            }
            else
            {
                if (credentialsClient == null)
                {
                    credentialsClient = Credentials.GetClient(this);
                    CredentialRequest request = new CredentialRequest.Builder()
                        .SetPasswordLoginSupported(true)
                        .SetAccountTypes("SelveTor")
                        .Build();
                    // The result arrives later in RequestCredentialsCompleteListener. If the API
                    // needs user interaction, a picker opens and its result comes back to
                    // OnActivityResult as SelectCredentialsCode.
                    credentialsClient.Request(request).AddOnCompleteListener(new RequestCredentialsCompleteListener(this));
                }

            }
        }


        private void ClearFocus()
        {
            KeyboardHelper.DismissKeyboard(this);
            liner_layout_root.ClearFocus();
        }


        /// <summary>
        /// Handles the results of the device PIN, credential picker, credential save and biometric
        /// enrolment screens. Any other request code is ignored after the base call.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                // The device PIN fallback logs in with IsBiometrics still set, so LogUserIn uses
                // the stored details. If the PIN is cancelled, a tooltip is shown instead.
                case BiometricsHelper.DevicePinCode:
                    if(resultCode == Result.Ok)
                    {
                        LogUserIn();
                    }
                    else{
                        TooltipDialog.Show(this, null, StringResource.log_in_with_);
                    }
                    break;
                case SelectCredentialsCode:
                    if (resultCode == Result.Ok) 
                    {
                        // From API 34 the typed GetParcelableExtra overload is used, and older
                        // versions use the untyped one. If the extra is missing, storedCredentials
                        // keeps its earlier value, and that value is what gets applied to the
                        // fields.
                        if (VersionHelper.CheckSystemVersion(BuildVersionCodes.UpsideDownCake))
                        {
                            if (data?.GetParcelableExtra(Credential.ExtraKey, Java.Lang.Class.FromType(typeof(Credential))) is Credential credential)
                            {
                                storedCredentials = credential;
                            }
                        }
                        else
                        {
                            if (data?.GetParcelableExtra(Credential.ExtraKey) is Credential credential)
                            {
                                storedCredentials = credential;
                            }
                        }
                        OnCredentialRetrieved(storedCredentials);
                    } 
                    break;
                case SaveCredentialsCode:
                    if (resultCode == Result.Ok) 
                    {
                        Toast.MakeText(this, "Credentials saved", ToastLength.Short).Show();
                    }
                    break;
                // If the user accepts the enrolment prompt, login goes ahead. If not, Authenticate
                // runs again.
                case BiometricsHelper.AskEnrolBiometricsCode:
                    if(resultCode == Result.Ok)
                    {
                        LogUserIn();
                    }
                    else
                    {
                        Authenticate();
                    }
                    break;
            }


        }

        /// <summary>
        /// Unsubscribes the handlers attached in OnCreate. The null checks cover the case where
        /// OnCreate stopped before these fields were assigned.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (password != null)
            {
                password.PropertyChanged -= Password_PropertyChanged;
                if (password.Input != null)
                {
                    password.Input.FocusChange -= Password_FocusChange;
                }
            }

            if (email != null)
            {
                email.PropertyChanged -= Email_PropertyChanged;
            }

        }

        /// <summary>
        /// Clears the email error only while the field has focus and holds text. Values set from
        /// code while the field is unfocused leave an error from LogUserIn visible until the user
        /// types.
        /// </summary>
        private void Email_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MaterialTextInput element) 
            {
                if (element.Input != null && element.Input.IsFocused && element != null) 
                {
                    if (element.Input?.Text?.Length > 0)
                    {
                        SetEmailNormalState();
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as Email_PropertyChanged, applied to the password field.
        /// </summary>
        void Password_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MaterialTextInput element) 
            {
                if (element.Input != null && element.Input.IsFocused && element != null) 
                {
                    if(element.Input?.Text?.Length > 0)
                    {
                        SetPasswordNormalState();
                    }
                }
            }
        }

        private void SetEmailNormalState()
        {
            ViewHelper.SetValidHideError(FindViewById<TextInputLayout>(Resource.Id.text_input_email_container),email);
        }

        private void SetEmailErrorState(string error)
        {
            ViewHelper.SetInvalidShowError(FindViewById<TextInputLayout>(Resource.Id.text_input_email_container),email,error);
        }

        private void SetPasswordNormalState()
        {
            ViewHelper.SetValidHideError(FindViewById<TextInputLayout>(Resource.Id.text_input_password_container), password);
        }

        private void SetPasswordErrorState(string error)
        {
            ViewHelper.SetInvalidShowError(FindViewById<TextInputLayout>(Resource.Id.text_input_password_container), password, error); 
        }

        /// <summary>
        /// Opens the home menu with the UserEnteredLoginDetailsOrRegistered extra set to true.
        /// </summary>
        private void NavigateForward()
        {
            // Start main activity
            Intent mainActivityIntent = new Intent(this, typeof(HomeMainMenuActivity));
            mainActivityIntent.PutExtra("UserEnteredLoginDetailsOrRegistered", true);
            TransitionHelper.StartActivity(this, mainActivityIntent, FooterViewType.None, TransitionAnimationType.None);
        }

        /// <summary>
        /// Sends Input.Text rather than Value to the login request, with this activity as the
        /// callback target. Success and the other interface methods below handle the outcome.
        /// </summary>
        private void StartLoginRequest()
        {
            //MVP Model
            HttpClientRequestLogin httpClientLoginRequest =
                new HttpClientRequestLogin(this, BaseHelper.CreateHttpHelperModel(this), email.Input.Text, password.Input.Text);

            httpClientLoginRequest.StartRequest();
            // In biometric mode the stored password is wiped from the field after the request
            // starts. The request already received its own string copy, so this does not change
            // what is sent.
            if (IsBiometrics)
            {
                password.Value = string.Empty;
                password.Input.Text = string.Empty;
            }
        }

        private void StartVerifyEmail()
        {
            Intent verifyEmailActivityIntent = new Intent(this, typeof(VerifyEmailActivity));
            verifyEmailActivityIntent.PutExtra(VerifyEmailActivity.KeyEmailToVerify, email.Value);
            TransitionHelper.StartActivity(this, verifyEmailActivityIntent, FooterViewType.None, TransitionAnimationType.SlideUpDown);
        }

        void LogUserIn()
        {
            NotificationsManager.Instance.CheckedNotifications = false;

            PreferencesHelper.SetPost15Point2Status(this);

            ClearFocus();

            if (IsBiometrics)
            {
                email.Input.Text = BiometricsHelper.GetEmail(this) ?? string.Empty;
                password.Input.Text = BiometricsHelper.GetPassword(this) ?? string.Empty;
                email.Value = BiometricsHelper.GetEmail(this) ?? string.Empty;
                password.Value = BiometricsHelper.GetPassword(this) ?? string.Empty;

                email.IsValid = true;
                password.IsValid = true;

            }
            else
            {
                //Strip leading and trailing spaces
                email.Input.Text = email.Input.Text.Trim();
                password.Input.Text = password.Input.Text.Trim();
                email.Value = email.Value.Trim();
                password.Value = password.Value.Trim();

                email.IsValid = true;
                password.IsValid = true;
            }

            // With the null-conditional operators, a null field or null Value compares as false,
            // so it counts as empty.
            var emailValid = email?.Value?.Length > 0;

            if (!emailValid)
                SetEmailErrorState(StringResource.please_enter_your_email);

            var passwordValid = password?.Value?.Length > 0;

            if (!passwordValid)
                SetPasswordErrorState(StringResource.please_enter_your_password);

            if (emailValid && passwordValid)
            {

                // The email format check and the account lock check run only after both fields are
                // non-empty. Each one tracks an error, shows a tooltip and stops without sending a
                // request.
                if (!Utilities.IsValidEmail(email.Value))
                {
                    TealiumHelper.TrackError(Application, TealiumViewType.Login.ErrorInvalidEmail);

                    TooltipDialog.Show(this, null, TealiumViewType.Login.ErrorInvalidEmail.Message);
                    return;
                }

                if (new SqlLoginAttempt().IsAccountLocked(email.Value))
                {
                    TealiumHelper.TrackError(Application, TealiumViewType.Login.ErrorAccountLocked);
                    TooltipDialog.Show(this, string.Empty, TealiumViewType.Login.ErrorAccountLocked.Message);
                    return;
                }

                StartLoginRequest();
            }
        }

        /// <summary>
        /// Applies a retrieved credential to the fields: the raw text goes into the input and the
        /// trimmed text into Value. A null credential, or one with an empty id or password, leaves
        /// the matching field as it was.
        /// </summary>
        private void OnCredentialRetrieved(Credential credential)
        {
            storedCredentials = credential;
            if (!string.IsNullOrEmpty(credential?.Id))
            {
                email.Input.Text = credential.Id;
                email.Value = credential.Id.Trim();
                email.IsValid = true;
            }
            if (!string.IsNullOrEmpty(credential?.Password))
            {
                password.Input.Text = credential.Password;
                password.Value = credential.Password.Trim();
                password.IsValid = true;
            }
        }

        /// <summary>
        /// Navigates forward after any permission result. A denial of the push notification request
        /// also stores a reminder time one month ahead as ticks, for example from the 15th of one
        /// month to the 15th of the next.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == PushNotificationDialog.RequestCode && grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Denied)
            {
                //When push notifications are denied, remind again at one month
                var reminder_date = DateTime.Now;
                reminder_date = reminder_date.AddMonths(1);
                PreferencesHelper.SetDeviceNotificationsReminder(reminder_date.Ticks.ToString());
            }

            NavigateForward();
        }


        /// <summary>
        /// Both flags are checked one after the other, and each is reset once used. The base back
        /// handling always runs afterwards.
        /// </summary>
        public override void OnBackClicked()
        {
            if (BackButtonReturnsToMainLandingPage)
            {
                BackButtonReturnsToMainLandingPage = false;
                TransitionHelper.StartActivityClearSingleTop<MainLandingPageActivity>(this, FooterViewType.None, TransitionAnimationType.None);
            }
            if (ArImageActivity.BackClickToArImageActivity)
            {
                ArImageActivity.BackClickToArImageActivity = false;
                TransitionHelper.StartActivity<ArImageActivity>(this, FooterViewType.None, TransitionAnimationType.None);
            }

            base.OnBackClicked();
        }

        /// <summary>
        /// When the password field gains focus, the clear icon appears and the caret moves to the
        /// end of any text. When it loses focus, the icon is hidden only if the field is empty.
        /// </summary>
        private void Password_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (sender != null) 
            {
                if (sender is TextInputEditText edit && password != null && password.Input != null && password.Input.Text != null)
                {
                    if (!edit.HasFocus)
                    {
                        if (string.IsNullOrEmpty(password.Input.Text))
                        {
                            password.HideEndIconDrawable();
                        }
                    }
                    else 
                    {
                        password.SetEndIconDrawable(Resource.Drawable.ic_pw_clear);
                        if (password.Input.Text.Length > 0)
                        {
                            password.Input.SetSelection(password.Input.Text.Length);
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Tracks the forgotten-password event and opens the password reset address in an external
        /// browser. A tooltip is shown when the helper returns true.
        /// </summary>
        private void RecoverPassword()
        {

            TealiumHelper.TrackEvent(Application, TealiumViewType.Login.ForgottenPasswordEvent);
            if(LinkHelper.BrowserOpenAsync(ApiUrls.ResetPasswordUrl.GetUrl(), Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External))
            {
                TooltipDialog.Show(this, null, StringResource.please_make_sure_your_device_has_);
            }
        }

        public void LinerRoot_Touch(object sender, View.TouchEventArgs e)
        {
            ClearFocus();
        }

        /// <summary>
        /// Tracks the terms event and opens the terms of use screen with a slide transition.
        /// </summary>
        private void OpenTermsAndConditions()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Login.AppTermsOfUseEvent);

            TransitionHelper.StartActivity<TermsOfUseActivity>(this, FooterViewType.None, TransitionAnimationType.SlideUpDown);
        }

        /// <summary>
        /// A manual login always clears IsBiometrics. That way LogUserIn uses the typed values and
        /// Success is allowed to save them to the credentials client.
        /// </summary>
        private void LogIn_Clicked(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Login.LoginEvent);
            IsBiometrics = false;
            LogUserIn();
        }


        /// <summary>
        /// Handles a successful login. The 500 flag is reset, local registration data is removed,
        /// and the tracking and notification subscription tasks run in the background without being
        /// awaited.
        /// </summary>
        void INetworkAndHttpClient<LoginResultModel>.Success(LoginResultModel model)
        {
            hasReceived500LoginError = false;

            new SqlRegistration().RemoveAllData();

            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                await trackedService.SetLastTrackedNumberAsync();
            });
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                await NotificationsManager.Instance.SubscribeNotificationsAsync();
            });

            // Credentials are saved only after a manual login whose fields are marked valid and
            // whose credentials client exists. The email is saved in lower case.
            if (!IsBiometrics)
            {
                if (email.IsValid &&
                    password.IsValid &&
                    credentialsClient != null)
                {
                    storedCredentials = new Credential.Builder(email.Input.Text.ToLower())
                        .SetPassword(password.Input.Text)
                        .Build();
                    credentialsClient.Save(storedCredentials)
                    .AddOnCompleteListener(new SaveCredentialsCompleteListener(this));
                }
            }

            EnableBiometrics();
        }

        /// <summary>
        /// Stores the current field text as the biometric login details, then chooses the next
        /// screen. If the prompt is not suppressed and biometrics are enrolled, the biometric
        /// service asks the user and this method returns. If none are enrolled, the prompt is
        /// suppressed from now on. Otherwise the push notification dialog is shown on API 33 and
        /// above when the preference allows it, and the home menu opens in all other cases.
        /// </summary>
        private void EnableBiometrics()
        {
            
            BiometricsHelper.SaveLoginDetails(this, email.Input.Text, password.Input.Text);

            if (!BiometricsHelper.IsDontShowAgain(this))
            {
                if (biometricsService.HasBiometricsEnrolled())
                {
                    biometricsService.AskToUseBiometrics();
                    return;
                }
                else
                {
                    BiometricsHelper.SetDontShowAgain(this);
                    if(PreferencesHelper.GetIsFirstTimePushNotificationsScreenShown() && VersionHelper.CheckSystemVersion(BuildVersionCodes.Tiramisu))
                    {
                        ContinueToPushNotificationsScreen();
                    }
                    else
                    {
                        NavigateForward();
                    }
                }
            }
            else
            {
                if (PreferencesHelper.GetIsFirstTimePushNotificationsScreenShown() && VersionHelper.CheckSystemVersion(BuildVersionCodes.Tiramisu))
                {
                    ContinueToPushNotificationsScreen();
                }
                else
                {
                    NavigateForward();
                }
            }

        }

        /// <summary>
        /// After the user answers the dialog, the permission result arrives in
        /// OnRequestPermissionsResult, which then navigates forward.
        /// </summary>
        private void ContinueToPushNotificationsScreen()
        {

            AndroidX.Fragment.App.FragmentTransaction fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
            PushNotificationDialog push = new PushNotificationDialog();
            push.Show(fragmentTransaction, "push_notificaton_dialog");
        }

        /// <summary>
        /// Every network failure is tracked first. The checks then run in this order: a 429 after
        /// an earlier 500, then a 500, which sets the flag, then a failure with no HTTP status,
        /// which is shown as a certificate error, and finally a generic dialog.
        /// </summary>
        void INetworkAndHttpClient<LoginResultModel>.FailedNetwork(NetworkError model)
        {

            TealiumHelper.TrackError(Application, model);

            if (hasReceived500LoginError && model.statusCode == System.Net.HttpStatusCode.TooManyRequests)
            {
                TooltipDialog.Show(this, null, StringResource.were_still_having_trouble_please_);
                return;
            }
            if (model.statusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                hasReceived500LoginError = true;
                TooltipDialog.Show(this, null, StringResource.oh_no_something_seems_);
                return;
            }
            if (model.HttpStatusCode == HttpStatusCodeType.None)
            {
                TooltipDialog.Show(this, StringResource.certificate_error, StringResource.there_was_a_problem_completing_your_request_);
            }
            else
            {
                TooltipDialog dialog = new TooltipDialog(this, model.Title, model.Message);
                // Try again calls LogUserIn, which repeats all validation with the current
                // IsBiometrics value.
                dialog.AddPositiveButton(this, StringResource.try_again, LogUserIn);
                dialog.AddNegativeButton(this, StringResource.cancel);
                dialog.Show();
            }
        }

        /// <summary>
        /// Passes the token result and the typed email to the base class, then deletes the local
        /// failed-attempt record for that email.
        /// </summary>
        void INetworkAndHttpClient<LoginResultModel>.LoggedIn(LoginResultModel model)
        {
            BaseTokenRefreshed(model, email.Input.Text);

            new SqlLoginAttempt().SuccessLoginDeleteModel(email.Input.Text);
        }


        /// <summary>
        /// A rejected biometric login clears the flag and tells the user the password may have
        /// changed. A rejected manual login removes the stored credential, shows the
        /// remaining-attempts text read before this failure is recorded, and then records the
        /// failure.
        /// </summary>
        void INetworkAndHttpClient<LoginResultModel>.UnauthorisedRequest(string responseString)
        {
            if (IsBiometrics)
            {
                IsBiometrics = false;
                TooltipDialog.Show(this, StringResource.unsuccessful_login, StringResource.we_think_your_password_has_changed_);
            }
            else
            {
                if (storedCredentials != null)
                    credentialsClient.Delete(storedCredentials);

                string attemptText = new SqlLoginAttempt().GetRemainingAttemptsText(email.Input.Text);
                NetworkError error = TealiumViewType.Login.ErrorLoginUnauthorisedWithAttempts(attemptText);

                if (error != null)
                {
                    TealiumHelper.TrackError(Application, error);
                    TooltipDialog.Show(this, StringResource.login_failed, error.Message);
                }

                new SqlLoginAttempt().SetFailedAttempt(email.Input.Text);
            }
        }

        void INetworkAndHttpClient<LoginResultModel>.UnvalidatedEmail()
        {
            StartVerifyEmail();
        }


        /// <summary>
        /// Receives the credential request result for the activity it holds. A success passes the
        /// credential to OnCredentialRetrieved. A resolvable failure launches the picker with
        /// SelectCredentialsCode. Any other failure is dropped without a message.
        /// </summary>
        private class RequestCredentialsCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            private LoginActivity thisActivity;


            public RequestCredentialsCompleteListener(LoginActivity activity)
            {
                this.thisActivity = activity;
            }

            public void OnComplete(Android.Gms.Tasks.Task task)
            {

                if (task.IsSuccessful && task.Result != null)
                {
                    CredentialRequestResponse credentialRequestResponse = (CredentialRequestResponse)task.Result;
                    thisActivity.OnCredentialRetrieved(credentialRequestResponse.Credential);
                    return;
                }

                Java.Lang.Exception e = task.Exception;

                if (e is ResolvableApiException resolvable)
                {
                    ResolveResult(resolvable, SelectCredentialsCode);
                }
            }

            /// <summary>
            /// If the resolution intent cannot be sent, the exception is swallowed and the fields
            /// stay as they were.
            /// </summary>
            private void ResolveResult(ResolvableApiException rae, int requestCode)
            {
                try
                {
                    rae.StartResolutionForResult(thisActivity, requestCode);
                }
                catch (IntentSender.SendIntentException)
                {
                }
            }
        }
    }
}
