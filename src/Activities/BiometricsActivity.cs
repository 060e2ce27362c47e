/*
 * Offers to turn on biometric login, with a mode read from an intent extra. It loads the stored
 * email and password through BiometricsHelper. If no password is stored, it shows a password field
 * that the user must fill in. The primary button either just sets the enable flag and goes home,
 * or enrolls the user. Enrolling saves the credentials and flag and shows a success dialog, and
 * when no password was stored it first checks the typed password with a login request. The request
 * reports back through the INetworkAndHttpClient methods, where Success enrolls and an
 * unauthorised reply records a failed attempt. The secondary button disables biometrics and goes
 * home. OnDestroy removes every handler that OnCreate added.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, 
        WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden,
        Theme  = "@style/Theme.Transparent")]
    public class BiometricsActivity : BaseActivity, 
        INetworkAndHttpClient<LoginResultModel>
    {
        public const int SettingsResultCode = 1;
        
        /// <summary>
        /// The extra holds a BiometricsType member name as a string, which OnCreate parses.
        /// </summary>
        public static string KeyBiometricsType = "key_biometrics_type";
        
        public enum BiometricsType
        {
            Home,
            LoginTicked,
            LoginNotTicked,
            Settings
        }

        /// <summary>
        /// If the extra is missing, this stays at the enum default, Home.
        /// </summary>
        private BiometricsType biometricsType;
        
        private string email, password;

        /// <summary>
        /// When true, the password field is hidden and the stored password is used as is.
        /// </summary>
        private bool hasPassword;
        
        private ButtonPrimary btn_primary;
        
        private ButtonSecondary btn_secondary;
        
        private EditTextPrimary et_password;
        
        private RelativeLayout rl_root;
        
        /// <summary>
        /// Only created when no password is stored. Otherwise it stays null, which OnDestroy checks
        /// before removing it.
        /// </summary>
        private Android.Text.ITextWatcher textWatcher;
        
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.activity_biometrics);
            
            if (IntentHelper.ContainsKey(Intent, KeyBiometricsType))
            {
                // Enum.Parse is case-sensitive here and throws on text that matches no member. For
                // example, "Settings" parses but "settings" throws.
                biometricsType = Enum.Parse<BiometricsType>(Intent.GetStringExtra(KeyBiometricsType));
                IntentHelper.ClearKey(Intent, KeyBiometricsType);
            }
            
            // Clears expired login locks before this screen can make a login attempt.
            new SqlLoginAttempt().RemoveAllAccountsWithExpiredLocks();

            email = BiometricsHelper.GetEmail(this);
            
            password = BiometricsHelper.GetPassword(this);

            // A null or empty stored password gives false, so the password field is shown.
            hasPassword = !string.IsNullOrEmpty(password);
            
            rl_root = FindViewById<RelativeLayout>(Resource.Id.rl_root);
            rl_root.Click += RlRootClick;
            
            var tv_title = FindViewById<TextviewPrimary>(Resource.Id.tv_title);
            FontHelper.SetStyle(Application, 
                tv_title,
                StringResource.log_in_with_biometrics, 
                FontSizeType.Large, 
                FontFaceType.Bold,
                ColorHelper.BlackHex2A2A2D, 
                null,
                false);
            
            var ll_password = FindViewById<LinearLayout>(Resource.Id.ll_password);

            var tv_password = FindViewById<TextviewPrimary>(Resource.Id.tv_password);

            FontHelper.SetStyle(Application,
                tv_password,
                StringResource.password + MandatoryField, 
                FontSizeType.Normal, 
                FontFaceType.Medium,
                ColorHelper.DarkGreyHex6C6C6C, 
                null,
                false);
            
            et_password = FindViewById<EditTextPrimary>(Resource.Id.et_password);
            
            et_password.SetLineStyle(null, true);
            
            et_password.EditorAction += PasswordEditorAction;
            
            btn_primary = FindViewById<ButtonPrimary>(Resource.Id.btn_primary);
            btn_primary.Text = StringResource.enable_biometrics;
            btn_primary.Click += PrimaryClick;
            
            btn_secondary = FindViewById<ButtonSecondary>(Resource.Id.btn_secondary);
            btn_secondary.Text = StringResource.maybe_later;
            btn_secondary.Click += SecondaryClick;

            // Without a stored password, the watcher is attached to the password field. It is
            // built around btn_primary.
            if (hasPassword)
            {
                ll_password.Visibility = ViewStates.Gone;
            }
            else
            {
                textWatcher = new EnableButtonWhenThereIsTextWatcherHelper(btn_primary);
                et_password.AddTextChangedListener(textWatcher);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Unhooks the handlers that OnCreate added. rl_root and the buttons must have been
            // found in OnCreate for this to work.
            rl_root.Click -= RlRootClick;
            
            if(textWatcher != null)
                et_password.RemoveTextChangedListener(textWatcher);
            
            et_password.EditorAction -= PasswordEditorAction;
            
            btn_primary.Click -= PrimaryClick;
            btn_secondary.Click -= SecondaryClick;
        }

        private void StartLoginRequest()
        {
            // Passes this activity as the callback receiver, so the result comes back through the
            // INetworkAndHttpClient methods below.
            var requestModel = BaseHelper.CreateHttpHelperModel(context: this);

            // Sends the stored email with the password copied from the field in PrimaryClick.
            var request = new HttpClientRequestLogin(this, requestModel, email, password);
                
            request.StartRequest();
        }

        private void SetEnrolled()
        {
            // Saves the credentials and then sets the enable flag. Navigation waits until the user
            // taps OK on the dialog.
            BiometricsHelper.SaveLoginDetails(this, email, password);
            
            BiometricsHelper.SetEnableLoginWithBiometrics(this, true);
            
            TooltipDialog.ShowOkDialog(this, 
                StringResource.success, 
                StringResource.youre_all_set_, 
                () =>
                {
                    // LoginNotTicked finishes and opens home, and Settings returns Ok to the
                    // caller. Any other mode only finishes.
                    switch (biometricsType)
                    {
                        case BiometricsType.LoginNotTicked:
                            
                            TransitionHelper.Finish(this, TransitionAnimationType.Fade);
                            
                            GoToHomePage();
                            
                            break;
                        case BiometricsType.Settings:
                            
                            // The result is set before Finish so the calling activity receives Ok.
                            SetResult(Result.Ok);
                            
                            TransitionHelper.Finish(this, TransitionAnimationType.Fade);
                            
                            break;
                        default:
                        
                            TransitionHelper.Finish(this, TransitionAnimationType.Fade);
                        
                            break;
                    }
                });
        }

        private void GoToHomePage()
        {
            var intent = new Android.Content.Intent(this, typeof(HomeMainMenuActivity));
            
            intent.PutExtra("UserEnteredLoginDetailsOrRegistered", true);
            
            TransitionHelper.StartActivity(this, intent, FooterViewType.Home, TransitionAnimationType.None);
        }
        
        public override void OnBackClicked()
        {
            TealiumHelper.TrackBackButton();

            // Only Settings mode reports Canceled. The other modes set no result.
            if (biometricsType == BiometricsType.Settings)
                SetResult(Result.Canceled);
            
            TransitionHelper.Finish(this, TransitionAnimationType.Fade);
        }

        private void RlRootClick(object sender, EventArgs e) => KeyboardHelper.DismissKeyboard(this);

        private void PasswordEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
        }

        private void PrimaryClick(object sender, EventArgs e)
        {
            // Both Login modes set the enable flag without calling SaveLoginDetails. Home and
            // Settings enroll, checking a typed password first if none is stored.
            switch (biometricsType)
            {
                case BiometricsType.LoginNotTicked:
                    BiometricsHelper.SetEnableLoginWithBiometrics(this, true);
                    TransitionHelper.Finish(this, TransitionAnimationType.Fade);
                    GoToHomePage();
                    break;
                case BiometricsType.LoginTicked:
                    BiometricsHelper.SetEnableLoginWithBiometrics(this, true);
                    TransitionHelper.Finish(this, TransitionAnimationType.Fade);
                    GoToHomePage();
                    break;
                case BiometricsType.Home:
                case BiometricsType.Settings:

                    if (hasPassword)
                    {
                        SetEnrolled();
                    }
                    else
                    {
                        // The typed password replaces the empty stored value. Enrollment waits for
                        // the login request to succeed.
                        password = et_password.Text;

                        StartLoginRequest();
                    }

                    break;
            }
        }
        
        private void SecondaryClick(object sender, EventArgs e)
        {
            // Disables biometrics and goes home, whatever the mode.
            BiometricsHelper.SetEnableLoginWithBiometrics(this, false);
            TransitionHelper.Finish(this, TransitionAnimationType.Fade);
            GoToHomePage();
        }

        void INetworkAndHttpClient<LoginResultModel>.Success(LoginResultModel model)
        {
            // Enrolls with the password the server has just accepted.
            SetEnrolled();
        }

        void INetworkAndHttpClient<LoginResultModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(Application, model);

            // Shows the error and leaves the user on this screen to try again.
            TooltipDialog.ShowOkDialog(this, model.Title, model.Message);
        }

        void INetworkAndHttpClient<LoginResultModel>.LoggedIn(LoginResultModel model)
        {
            // A successful login clears the failed-attempt record for this email.
            new SqlLoginAttempt().SuccessLoginDeleteModel(email);
        }

        void INetworkAndHttpClient<LoginResultModel>.UnauthorisedRequest(string responseString)
        {
            // The remaining-attempts text is read before this failure is recorded further down.
            string remainingText = new SqlLoginAttempt().GetRemainingAttemptsText(email);

            NetworkError error = TealiumViewType.Login.ErrorLoginUnauthorisedWithAttempts(remainingText);
            
            // A dialog is shown only when an error model is returned. The failed attempt is
            // recorded in either case.
            if (error != null)
            {
                TealiumHelper.TrackError(Application, error);
                TooltipDialog.ShowOkDialog(this, null, error.Message);
            }

            // Failed attempt part of the flow
            new SqlLoginAttempt().SetFailedAttempt(email);
        }
    }
}
