/*
 * Serves as the common base for the app's Android screens: it locks portrait orientation, sets the
 * status bar colour, registers itself as the application's current activity, and wires keyboard
 * dismissal and back handling in OnCreate. On each resume it records an analytics view and checks
 * the stored login tokens, once per instance. Unless AutoDisplayServiceMessage is off, it then
 * either requests fresh service messages or shows the cached ones. Network callbacks arrive
 * through the INetworkAndHttpClient implementations, which drive the loading dialog, token saving,
 * logout and service-message caching. Guest users are steered by login/register dialogs tied to a
 * redelivery usage counter, and logout clears tokens, notifications, account state and device
 * registration before restarting at the splash screen.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Azure;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Interface;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Shared.Tealium.Global;
using Library.SelveTor.Shared.AppUpdate;
using Microsoft.Maui.ApplicationModel;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.AppUpdates;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyLogin;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.JourneyOnboarding;
using SelveTor.Droid.JourneyPennyBlack;
using SelveTor.Droid.JourneySendAnItem;
using SelveTor.Droid.Notification;
using SelveTor.Droid.NetworkBackground;
using static Library.SelveTor.Portable.Models.Login.LoginResultModel;
using Activity = Android.App.Activity;
using AlertDialog = Android.App.AlertDialog;
using Context = Android.Content.Context;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Accessibility;

namespace SelveTor.Droid.Base
{
    /// <summary>
    /// Subclasses must supply ViewToTrackOnRender, which OnResume reports to analytics on every
    /// resume. They can override PageId, CanCheckForUpdates and OnBackClicked to change
    /// service-message, update-check and back behaviour.
    /// </summary>
    [Activity]
    public abstract class BaseActivity : AppCompatActivity,
        INetworkAndHttpClient<RefreshTokenResultModel>, ITealiumViewTrackable, INetworkAndHttpClient<ServiceMessagesModel>
    {
        #region Properties

        /// <summary>
        /// When a subclass sets this to false, OnResume skips both requesting and displaying
        /// service messages for that screen.
        /// </summary>
        protected bool AutoDisplayServiceMessage { get; set; } = true;
        /// <summary>
        /// Set on the first pass of CheckLoginToken, so the token check runs once per activity
        /// instance rather than on every resume.
        /// </summary>
        private bool checkLoginTokenLoaded;
        /// <summary>
        /// Public so other screens can compare a returned result code against it.
        /// </summary>
        public const int LogUserOutResultCode = 100;
        protected const int RegisterActivityResultCode = 104;
        protected const int GooglePlayServicesUpdateIntentInt = 5;
        /// <summary>
        /// OnActivityResult matches this code and, on Result.Ok, reports that the flexible update
        /// download has started.
        /// </summary>
        protected const int FlexibleUpdateResultCode = 300;
        /// <summary>
        /// OnActivityResult matches this code and treats any result other than Result.Ok as the
        /// user dismissing the immediate update.
        /// </summary>
        protected const int ImmediateUpdateResultCode = 200;
        protected const int NumOfMessagesInCentreToShow = 20;
        /// <summary>
        /// Created in OnCreate, so ShowLoadingDialog and HideLoadingDialog use null checks and do
        /// nothing if they are called before then.
        /// </summary>
        protected LoadingDialog loadingDialog;
        protected PermissionRequestHelper permissionRequestHelper;
        protected Footer footer;
        protected GuestFooter guestFooter;
        /// <summary>
        /// One-shot accessibility focus target: SetAccessibilityFocusView sends focus to it on
        /// resume and then sets it back to null.
        /// </summary>
        internal View AccView = null;
        /// <summary>
        /// Filled from the launching intent in OnCreate; it stays None when the intent carries no
        /// footer type.
        /// </summary>
        internal FooterViewType thisViewType = FooterViewType.None;
        private DeviceBackButtonHelper deviceBackButtonHelper;
        public static string MandatoryField = "*";
        /// <summary>
        /// Read in OnResume, so every resume, including a return from another screen, records a
        /// view for this value.
        /// </summary>
        public abstract TealiumViewType ViewToTrackOnRender { get; }
        #endregion

        /// <summary>
        /// The default value makes CheckServiceMessageRequest return early for every screen except
        /// SplashActivity, so a screen shows service messages only if it overrides this. The same
        /// id selects overlay images in RenderOverlayImages.
        /// </summary>
        protected virtual InformationMessagePageIds PageId => new();

        /// <summary>
        /// Subclasses return false to stop OnCreate from starting an update check.
        /// </summary>
        protected virtual bool CanCheckForUpdates => true;

        #region Activity Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs before any subclass sets its content, so the colour chosen from the activity's
            // concrete type applies from the first frame.
            SetStatusBarColor();

            // The footer type is passed as the enum name in a string extra. Enum.Parse throws if
            // the string is not a FooterViewType member name.
            if (IntentHelper.ContainsKey(Intent, TransitionHelper.KeyFooterViewType))
            {
                thisViewType = Enum.Parse<FooterViewType>(Intent.GetStringExtra(TransitionHelper.KeyFooterViewType));
                // The key is removed once it has been read, so it is not parsed again from this
                // intent.
                IntentHelper.ClearKey(Intent, TransitionHelper.KeyFooterViewType);
            }
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
            // Setting the orientation only when it differs avoids assigning the same value on
            // every create.
            if (RequestedOrientation != ScreenOrientation.Portrait)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            loadingDialog = new(this);
            permissionRequestHelper = new PermissionRequestHelper(this);
            // A tap anywhere on the root view hides the soft keyboard; the handler is detached
            // again in OnDestroy.
            Window.DecorView.RootView.Click += RootView_Click;
            // CheckUpdates starts a check only while AppUpdateManager reports no earlier check, so
            // on later screens this call usually does nothing.
            CheckUpdates(this);
            deviceBackButtonHelper = new DeviceBackButtonHelper(this);
            // Back presses are routed to OnBackClicked, and OnDestroy removes the callback again.
            deviceBackButtonHelper.RegisterCallback(OnBackClicked);
        }

        protected override void OnResume()
        {
            // The next line stores this activity on the App object. ClearReference in OnPause and
            // OnDestroy clears it only if it still points here.
            base.OnResume();
            ((App)ApplicationContext).SetCurrentActivity(this);
            TealiumHelper.TrackView(Application, ViewToTrackOnRender);
            // Runs before the service-message step, so a token refresh or logout starts before any
            // messages are shown.
            CheckLoginToken();
            if (AutoDisplayServiceMessage)
            {
                CheckServiceMessageRequest();
            }            
            // Runs last, so an AccView set by a subclass before resuming gets focus after the
            // other resume work has been done.
            SetAccessibilityFocusView();
        }
        private void CheckUpdates(Activity activity)
        {
            // HasCheckedForUpdates is held by the AppUpdateManager singleton, so the check is
            // shared by all activities rather than being repeated for each one.
            if (CanCheckForUpdates &&
                !AppUpdateManager.Instance.HasCheckedForUpdates)
            {
                AppUpdateManager.Instance.StartUpdateCheck(activity);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Clearing on pause means App does not keep a paused activity as the current one. The
            // equality check in ClearReference leaves alone a newer activity that has already
            // registered.
            ClearReference();
            KeyboardHelper.DismissKeyboard(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // ClearReference is repeated here, and the detach steps below undo the subscriptions
            // made in OnCreate so the destroyed activity is not left attached to its root view,
            // back callback or footers.
            ClearReference();
            loadingDialog?.Hide();
            Window.DecorView.RootView.Click -= RootView_Click;
            deviceBackButtonHelper?.RemoveCallbacks(OnBackClicked);
            footer?.UnSubscribeClickEvents();
            guestFooter?.UnSubscribeClickEvents();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only two pairs of request and result are handled: an immediate update that did not
            // return Result.Ok, and a flexible update that did. Every other combination is ignored
            // here.
            if (requestCode == ImmediateUpdateResultCode && resultCode != Result.Ok)
            {
                AppUpdateManager.Instance.ImmediateUpdateDismissed(this);
            }
            else if (requestCode == FlexibleUpdateResultCode && resultCode == Result.Ok)
            {
                AppUpdateManager.Instance.FlexDownloadStarted();
            }
        }
        #endregion
        private void RootView_Click(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
        }

        private void CheckServiceMessageRequest()
        {
            // Because PageId has a default value unless a subclass overrides it, only
            // SplashActivity or a screen with its own PageId gets past this check.
            if (this is SplashActivity == false && PageId == default(InformationMessagePageIds))
            {
                return;
            }
            // When the cache is allowed to refresh, the network result is handled in
            // INetworkAndHttpClient<ServiceMessagesModel>.Success, which calls ShowServiceMessages
            // itself. Otherwise the cached messages are shown at once.
            bool showNewServiceMessages = ServiceMessageModel.CanRefreshServiceMessages();
            if (showNewServiceMessages)
            {
                StartServiceMessageRequest();
            }
            else
            {
                ShowServiceMessages();
            }
        }

        private void StartServiceMessageRequest()
        {
            const int HubId = 1;
            string appVersion = AppInfo.Version.ToString();
            // The client id is read from the key chain on each request and passed into the HTTP
            // helper model; this activity receives the result callbacks.
            string gatewayClientId = new KeyChainHelper().GetKeyChainValue("Gateway ClientId").Key;
            var httpHelperModel = BaseHelper.CreateHttpHelperModel(this, gatewayClientId);

            var httpClientRequest = new HttpClientRequestServiceMessage(this, httpHelperModel);
            httpClientRequest.StartAlertMessages(HubId, appVersion);
        }

        private void ShowServiceMessages()
        {
            // The cached messages are filtered by anonymous state and PageId, and any id that
            // MessageIdSuppressed reports is dropped. A null cache result shows nothing.
            var serviceMessages = ServiceMessageModel.GetCachedServiceMessages(
                LoginTokenHelper.IsAnonymousUser, PageId, false)?.Where(x => !MessageIdSuppressed(x.ServiceMessageId))
                .ToList();
            if (serviceMessages != null)
            {
                // Each message opens its own dialog, so three cached messages give three dialogs
                // stacked on each other.
                foreach (var message in serviceMessages.ToList())
                {
                    ShowServiceMessage(message);
                }
            }
        }
        private void ShowServiceMessage(ServiceMessage model)
        {
            var serviceMessageDialog = new ServiceMessageDialog(this, model);
            serviceMessageDialog.Show();
        }


        internal void SetAccessibilityFocusView()
        {
            if (AccView != null)
            {
                TalkBackHelper.SendFocus(AccView);
                AccView = null;
            }
        }

        protected static bool MessageIdSuppressed(in int alertMessageId)
        {
            // The result is inverted: true means the stored entry says the message should no
            // longer be shown.
            return !new SqlInformationMessagesAlreadyDisplayed().MessageToBeShown(alertMessageId);
        }

        protected static void DoNotShowAgain(int alertMessageId)
        {
            // Records the id as both dismissed and do-not-show-again, so MessageIdSuppressed then
            // returns true for it.
            new SqlInformationMessagesAlreadyDisplayed().InsertUpdateEntry(alertMessageId, dismissed: true, doNotShowAgain: true);
        }

        private async Task AzureDeRegister()
        {
            try
            {
                // Without a stored installation id there is nothing to deregister, so the method
                // returns at once.
                if (PreferencesHelper.HasInstallationId() == false)
                {
                    return;
                }
                var keyChainHelper = new KeyChainHelper();
                string deviceId = PreferencesHelper.GetInstallationId();
                string clientId = keyChainHelper.GetKeyChainValue("Azure Registration ClientId").Key;
                string clientSecret = keyChainHelper.GetKeyChainValue("Azure Registration ClientSecret").Key;
                var httpHelperModel = BaseHelper.CreateHttpHelperModel(this, clientId, clientSecret);
                var response = await new AzureRegisterDeviceService(
                    HttpClientHelper.Instance, httpHelperModel).DeRegisterAsync(deviceId);
                // Local registration state is cleared only when the service reports success; a
                // failed or null response leaves the installation id in place.
                if (response != null && response.IsSuccess)
                {
                    PreferencesHelper.ClearInstallationId();
                    var sharedPreference = PreferenceManager.GetDefaultSharedPreferences(this)?.Edit();
                    // The stored messaging token is set to an empty string, and the registration
                    // lock is then released so a later registration can run.
                    sharedPreference?.PutString("StoredFirebaseMessagingToken", string.Empty)?.Apply();
                    NetworkCallLockManager.SetDeviceRegistrationIsNotInProgress();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so a deregistration failure does not stop the logout
                // that called it.
                SentryAnalyticsHelper.TrackException(GetType(), ex, "AzureDeRegister");
            }
        }

        public void LogUserOut(Activity activity)
        {
            // Each step clears one part of the user state: analytics user, account details, device
            // registration, stored tokens and notifications. IsAnonymousUser is set to true so
            // later checks treat the app as a guest.
            TealiumGlobalVariables.Instance.RemoveTealiumUserInstance();
            MyAccountDetails.Instance.Reset();
            // Not awaited, so the remaining logout steps and the restart run while deregistration
            // is still in progress.
            AzureDeRegister();
            LoginTokenHelper.ClearAllTokenKeys(new KeyChainHelper());
            LoginTokenHelper.IsAnonymousUser = true;
            NotificationsManager.Instance.RemoveAllNotifications();
            // SplashActivity and MainLandingPageActivity are already the start of the main flow,
            // so the restart happens only from other screens.
            if (!(activity is SplashActivity || activity is MainLandingPageActivity))
            {
                // Restart from main flow
                TransitionHelper.StartActivityClearSingleTop<SplashActivity>(
                    activity, FooterViewType.None, TransitionAnimationType.None);
            }
            // Uses this activity as the context, not the activity argument.
            PreferencesHelper.ClearDeliveryPreferences(this);
        }

        protected void BaseUnauthorisedRequest()
        {
            // A guest has no session to end, so the guest gets a login/register dialog whose
            // not-now action does nothing. A signed-in user is marked for the login page and
            // logged out.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                ShowLoginRegisterDialog(
                    StringResource.you_have_used_all_of_your_attempts_today,
                    StringResource.guest_users_have_limited_item_tracks_,
                    () => { }, false, null);
            }
            else
            {
                TealiumGlobalVariables.Instance.RemoveTealiumUserInstance();
                MainLandingPageActivity.SendUserToLoginPage = true;
                LogUserOut(this);
            }
        }


        public static Color GetAccentColour()
        {
            // A value such as "0xff336699" becomes "#336699" once the prefix is replaced
            // case-insensitively, which is the form ParseColor reads.
            string colourAsHex = RmHostedAppConfigManager.Instance?.HomepageAccentColour?.Replace("0xff", "#", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrWhiteSpace(colourAsHex))
            {
                try
                {
                    return Color.ParseColor(colourAsHex); // Exception expected if colourAsHex not valid as hex
                }
                catch (Exception e)
                {
                    SentryAnalyticsHelper.TrackException(typeof(BaseActivity), e, nameof(GetAccentColour));
                    // A value that cannot be parsed is logged and falls back to the same red
                    // colour used when no accent colour is set.
                    return ColorHelper.RedHexD40918;
                }
            }
            else
            {
                return ColorHelper.RedHexD40918;
            }
        }

        private void BaseTokenExpired()
        {
            TealiumGlobalVariables.Instance.RemoveTealiumUserInstance();
            MainLandingPageActivity.SendUserToLoginPage = true;
            LogUserOut(this);
        }

        protected void BaseTokenRefreshed(RefreshTokenResultModel model)
        {
            // Saves the refreshed tokens, then starts the notification update on a worker thread
            // without waiting for it, and then sets up or refreshes the device upload service.
            LoginTokenHelper.SaveDetailsOnRefreshToken(new KeyChainHelper(), model);
            Task.Run(async () => await NotificationsManager.Instance.ReceivedValidTokenAsync());
            UpdateFirebase();
        }

        /// <summary>
        /// The login overload also stores the email given, but otherwise follows the same steps as
        /// the refresh overload.
        /// </summary>
        protected void BaseTokenRefreshed(LoginResultModel model, string email)
        {
            LoginTokenHelper.SaveDetailsOnLogin(new KeyChainHelper(), model, email);
            Task.Run(async () => await NotificationsManager.Instance.ReceivedValidTokenAsync());
            UpdateFirebase();
        }

        /// <summary>
        /// A dialog with the given title and message whose OK runs onPositiveButtonClick.
        /// </summary>
        protected void ShowCustomTitleErrorMessageBox(string title, string message, Action onPositiveButtonClick = null)
        {
            TooltipDialog.ShowOkDialog(this, title, message, onPositiveButtonClick);
        }

        protected void InvalidDataAlert(ScrollView scrollview, EditText editText, NetworkError model)
        {
            // Wraps the single field in an array and passes the network error as the model, so its
            // title and message are shown.
            InvalidDataAlert(scrollview, new[] { editText }, null, model);
        }

        protected void InvalidDataAlert(ScrollView scrollview, EditText editText, string message)
        {
            InvalidDataAlert(scrollview, new[] { editText }, message, null);
        }

        protected void InvalidDataAlert(ScrollView scrollview, EditText[] editTextArray, string message, NetworkError model = null)
        {
            // With a null or empty array nothing is marked and no dialog appears.
            if (editTextArray != null && editTextArray.Length > 0)
            {
                foreach (var editText in editTextArray)
                {
                    var view = editText;
                    view.ClearFocus();
                    // Only EditTextPrimary fields get the error styling; other EditText fields
                    // only lose focus.
                    if (view is EditTextPrimary edit)
                    {
                        edit.SetErrorMode();
                    }
                }
                // Scrolls to the first field in the array, so callers should put the field to show
                // first at index 0.
                ViewHelper.ScrollToView(scrollview, editTextArray[0]);
                // The model's title and message take priority; message is used only when no model
                // is given.
                if (model == null)
                {
                    TooltipDialog.ShowOkDialog(this, null, message, null);
                }
                else
                {

                    TooltipDialog.ShowOkDialog(this, model.Title, model.Message, null);
                }
            }
        }

        protected async Task<bool> KeepMeLoggedInTakeMeToHomeMainMenu(Context context)
        {
            KeyChainHelper keyChainHelper = new KeyChainHelper();
            string accessToken = keyChainHelper.GetKeyChainValue(EncryptionStringResources.Bearer).Key;
            // A failed TryParse leaves DateTime.MinValue or 0, which these token checks receive as
            // they are.
            DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.access_token_date_time).Key,
                out DateTime accessTokenLoginTime);
            string refreshToken = keyChainHelper.GetKeyChainValue(EncryptionStringResources.refresh_token).Key;
            DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.logging_in_date_time).Key,
                out DateTime refreshTokenLoginTime);
            double.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.AccessTokenExpiresIn).Key,
                out double expiresIn);

            // A valid access token needs no network call; the result then depends only on whether
            // both the terms and the privacy policy have been agreed.
            if (TokenHelper.IsAccessTokenValid(accessToken, accessTokenLoginTime, expiresIn))
            {
                return PreferencesHelper.GetAgreedTnC(context) && PreferencesHelper.GetAgreedPrivacyPolicy(context);
            }

            // An invalid refresh token or a user who did not choose to stay logged in returns
            // false before any network call.
            if (!TokenHelper.IsRefreshTokenValid(refreshToken, refreshTokenLoginTime))
            {
                return false;
            }

            if (!PreferencesHelper.GetKeepMeLoggedIn(context))
            {
                return false;
            }

            HttpHelperModel httpHelperModel = BaseHelper.CreateHttpHelperModel(context);
            // BaseTokenRefreshed is given to the service as its callback for the refreshed token
            // model.
            var response = await new RefreshAccessTokenService(HttpClientHelper.Instance, httpHelperModel).
                RefreshAccessToken(BaseTokenRefreshed);

            // A failed refresh returns false even if the agreements were accepted; on success the
            // same agreement check as above decides.
            if (!response.IsSuccess)
            {
                return false;
            }
            return PreferencesHelper.GetAgreedTnC(context) && PreferencesHelper.GetAgreedPrivacyPolicy(context);
        }

        private void CheckLoginToken()
        {
            // These two screens are excluded, so the start of the main flow never triggers a
            // refresh or logout from here.
            if (this is SplashActivity || this is MainLandingPageActivity)
            {
                return;
            }

            // The flag is set before the keychain reads, so only the first resume of this instance
            // runs the check.
            if (!checkLoginTokenLoaded)
            {
                checkLoginTokenLoaded = true;
                KeyChainHelper keyChainHelper = new KeyChainHelper();

                string refreshToken = keyChainHelper.GetKeyChainValue(EncryptionStringResources.refresh_token).Key;
                DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.logging_in_date_time).Key,
                    out DateTime loginTime);
                string bearerToken = keyChainHelper.GetKeyChainValue(EncryptionStringResources.Bearer).Key;
                DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.access_token_date_time).Key,
                    out DateTime accessTokenLoginTime);
                double.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.AccessTokenExpiresIn).Key,
                    out double expiresIn);
                // Only a signed-in user whose access token is no longer valid is handled; guests
                // and users with valid tokens pass through.
                if (LoginTokenHelper.IsAnonymousUser == false &&
                    !TokenHelper.IsAccessTokenValid(bearerToken, accessTokenLoginTime, expiresIn))
                {
                    // If ShouldRefreshAccessToken allows it, a refresh is started and not awaited.
                    // Otherwise the session counts as expired and the user is logged out.
                    if (TokenHelper.ShouldRefreshAccessToken(refreshToken, loginTime, PreferencesHelper.GetKeepMeLoggedIn(this)))
                    {
                        RefreshAccessTokenAsync();
                    }
                    else
                    {
                        BaseTokenExpired();
                    }
                }
            }
        }

        private async Task RefreshAccessTokenAsync()
        {
            // This activity is passed as the callback target, so the result comes back through
            // TokenRefreshed, TokenExpired or UnauthorisedRequest.
            var refreshAcceesTokenService = new HttpClientRefreshAccessToken<RefreshTokenResultModel>(
                this, BaseHelper.CreateHttpHelperModel(this));
            await refreshAcceesTokenService.StartRequestRefreshToken();
        }

        private void ClearReference()
        {
            var currentActivity = ((App)ApplicationContext).GetCurrentActivity();
            // Clears the stored reference only if it is this instance, so a newer activity that
            // has already registered in its OnResume is not erased.
            if (Equals(currentActivity))
                ((App)ApplicationContext).SetCurrentActivity(null);
        }

        public void RunOnMainThread(Action action)
        {
            // Already on the main looper the action runs inline and at once; from other threads it
            // is queued with RunOnUiThread.
            if (Looper.MainLooper.Thread == Java.Lang.Thread.CurrentThread())
            {
                action.Invoke();
            }
            else
            {
                RunOnUiThread(() => action.Invoke());
            }
        }

        private void SetStatusBarColor()
        {
            // These screens get a white status bar. HomeMainMenuActivity uses the configured
            // accent colour when one is set, and every other screen uses red.
            if (this is MainLandingPageActivity ||
                this is OnboardingActivity ||
                this is SendAnItemPreviewActivity ||
                this is ProofOfPostagePreviewActivity ||
                this is PB1CameraActivity ||
                this is TermsOfUseActivity ||
                this is PrivacyNoticeActivity)
            {
                StatusBarHelper.SetWhiteStatusBar(this);
            }
            else
            {
                // apply colour
                if (this is HomeMainMenuActivity)
                {
                    // Only checks that a colour string exists; if it does not parse,
                    // GetAccentColour itself falls back to red.
                    if (!string.IsNullOrWhiteSpace(RmHostedAppConfigManager.Instance?.HomepageAccentColour))
                    {
                        StatusBarHelper.SetCustomColourStatusBar(this, GetAccentColour());
                    }
                    else
                    {
                        StatusBarHelper.SetRedStatusBar(this);
                    }
                }
                else
                {
                    StatusBarHelper.SetRedStatusBar(this);
                }
            }
        }

        /// <summary>
        /// A null view is ignored, so callers can pass views that the current layout might not
        /// contain.
        /// </summary>
        protected static void SetVisibility(View view, ViewStates visibility)
        {
            if (view != null)
            {
                view.Visibility = visibility;
            }
        }

        protected void RenderOverlayImages()
        {
            System.Action RenderOverlayImagesAction = () =>
            {
                // Overlay images are taken from the hosted app config and matched on this screen's
                // PageId; a missing config or no match renders nothing.
                var imageOverlays = RmHostedAppConfigManager.Instance?.OverlayImages?.Where(x => x.PageId == PageId);
                if (imageOverlays != null && imageOverlays.Any())
                {
                    // Images with IsStatic false go into id_overlay_container, and those with
                    // IsStatic true go into id_overlay_static_container below.
                    var staticOverlayImages = imageOverlays.Where(x => !x.IsStatic);
                    if (staticOverlayImages.Any())
                    {
                        var overlayContainer = FindViewById<ViewGroup>(Resource.Id.id_overlay_container);
                        if (overlayContainer != null)
                        {
                            // The container is made non-focusable and non-clickable, and its old
                            // views are removed before rendering, so repeated calls do not stack
                            // duplicate overlays.
                            overlayContainer.Focusable = false;
                            overlayContainer.FocusableInTouchMode = false;
                            overlayContainer.Clickable = false;
                            overlayContainer.RemoveAllViews();
                            foreach (var image in staticOverlayImages.Where(x => !x.IsStatic))
                            {
                                RenderOverlayImage(image, overlayContainer);
                            }
                        }
                    }
                    
                    // Both containers are checked on their own, so one screen can show both kinds
                    // of image.
                    if (imageOverlays.Any(x => x.IsStatic))
                    {
                        var overlayStaticContainer = FindViewById<ViewGroup>(Resource.Id.id_overlay_static_container);
                        if (overlayStaticContainer != null)
                        {
                            overlayStaticContainer.Focusable = false;
                            overlayStaticContainer.FocusableInTouchMode = false;
                            overlayStaticContainer.Clickable = false;
                            overlayStaticContainer.RemoveAllViews();
                            foreach (var image in imageOverlays.Where(x => x.IsStatic))
                            {
                                RenderOverlayImage(image, overlayStaticContainer);
                            }
                        }
                    }
                }
            };
                       
            // Run through DelayHelper with a zero delay rather than inline. RenderOverlayImage
            // reads the container's Width and Height, which are only set once layout has happened.
            DelayHelper.Delay(0, RenderOverlayImagesAction);
        }

        private async Task RenderOverlayImage(
            RmHostedAppConfigOverlayImage image,
            ViewGroup imageOverlay)
        {
            // The image bytes come from the cache helper by placeholder id and URL. Null bytes
            // leave the container untouched.
            byte[] downloadedBytes = await MonkeyCacheRmHostedAppConfig.GetImage(
                HttpClientHelper.Instance,
                image.ImagePlaceholderId,
                image.Url,
                RmHostedAppImageType.OverlayImage);

            if (downloadedBytes != null)
            {                
                float scale = Resources.DisplayMetrics.Density;
                // The scale factor passed is 3.5 divided by screen density, then by the image's
                // ScaleFactor: density 2.0 and ScaleFactor 1 give 1.75.
                Bitmap bitmap = downloadedBytes.ConvertByteArrayToBitmapScaledByFactor(
                    imageSizeScaleFactor: (3.5f / scale)
                    / image.ScaleFactor);
                if (bitmap != null)
                {
                    float width = 0;
                    float height = 0;

                    // Offsets are percentages. From the left or top they are a share of the full
                    // container size; from the right or bottom they are a share of the space left
                    // after the bitmap's size. An OriginPoint outside these four cases leaves both
                    // margins at 0.
                    if  (image.OriginPoint == RmHostedAppConfigOverlayImageOriginPoint.TopLeft)
                    {
                        // Example: a container 1000 px wide with XOffsetAndroid 10 gives a left
                        // margin of 100 px.
                        width = imageOverlay.Width / 100f * image.XOffsetAndroid;
                        height = imageOverlay.Height / 100f * image.YOffsetAndroid;
                    }
                    else if (image.OriginPoint == RmHostedAppConfigOverlayImageOriginPoint.TopRight)
                    {
                        // Example: a 1000 px container with a 200 px bitmap gives maxWidth 800; an
                        // offset of 10 gives 80, so the left margin is 720 px and the bitmap sits
                        // 80 px in from the right edge.
                        float maxWidth = imageOverlay.Width - bitmap.Width;
                        float percentMargin = maxWidth / 100f * image.XOffsetAndroid;
                        width = maxWidth - percentMargin;
                        height = imageOverlay.Height / 100f * image.YOffsetAndroid;
                    }
                    else if (image.OriginPoint == RmHostedAppConfigOverlayImageOriginPoint.BottomLeft)
                    {
                        // Horizontal placement works as for TopLeft; vertical placement is
                        // measured up from the bottom within the free height.
                        width = imageOverlay.Width / 100f * image.XOffsetAndroid;
                        float maxHeight = imageOverlay.Height - bitmap.Height;
                        float percentMargin = maxHeight / 100f * image.YOffsetAndroid;
                        height = maxHeight - percentMargin;
                    }
                    else if (image.OriginPoint == RmHostedAppConfigOverlayImageOriginPoint.BottomRight)
                    {
                        // Both axes are measured in from the far edge within the free space left
                        // by the bitmap, the same calculation used by TopRight and BottomLeft.
                        float maxWidth = imageOverlay.Width - bitmap.Width;
                        float percentMarginXAxis = maxWidth / 100f * image.XOffsetAndroid;
                        width = maxWidth - percentMarginXAxis;
                        float maxHeight = imageOverlay.Height - bitmap.Height;
                        float percentMarginYAxis = maxHeight / 100f * image.YOffsetAndroid;
                        height = maxHeight - percentMarginYAxis;
                    }

                    // The view is sized to the bitmap and placed only by its top and left margins.
                    // It is made non-focusable and non-clickable so taps and focus do not stop at
                    // the overlay.
                    ImageView imageView = new ImageView(this)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(bitmap.Width, bitmap.Height)
                        {
                            TopMargin = (int)height,
                            LeftMargin = (int)width,
                            BottomMargin = 0,
                            RightMargin = 0
                        },
                        Focusable = false,
                        FocusableInTouchMode = false,
                        Clickable = false
                    };
                    imageView.SetImageBitmap(bitmap);
                    imageOverlay?.AddView(imageView);
                }
            }
        }

        public void ShowGuestRedeliveryUnauthorisedDialog(string responseString = null)
        {
            string title, body;
            // The response text is matched against two known phrases, ignoring case; a match means
            // the guest's allowance is used up.
            if (!string.IsNullOrWhiteSpace(responseString) &&
                new string[] {
                    StringResource.token_is_invalid,
                    StringResource.sorry_you_currently_cannot_ }.Any(
                        x => responseString.Contains(x, StringComparison.OrdinalIgnoreCase)))
            {
                // Marks the local counter as having no usages left, so RemainUsageCheck will then
                // see 0 remaining.
                new SqlAnonRedeliveryCounter().SetNoRemainingUsages();
                title = string.Format(StringResource.you_have_used_all_of_your_redeliverys_, SqlAnonRedeliveryCounter.TotalUsagesPerToken);
                body = StringResource.log_in_or_register_to_book_more;
            }
            else
            {
                title = StringResource.oops;
                body = StringResource.something_went_wrong_please_;
            }

            ShowLoginRegisterDialog(
                title,
                body,
                () =>
                {
                    // The not-now action sends the guest to GuestMainMenuActivity with the stack
                    // cleared, unless the guest is already on that screen.
                    if (this is not GuestMainMenuActivity)
                    {
                        TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(
                            this, FooterViewType.None, TransitionAnimationType.None);
                    }
                }, false, null);
        }
        public void CheckIfShouldShowLoginRegisterDialog(Action noUsagesRemainingAction, Action continueAction, bool isFromMainScreen = false)
        {
            // Signed-in users skip the usage check entirely and go straight to continueAction, if
            // there is one.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                // From the main screen the usage check runs without the online check; elsewhere an
                // offline device gets a retry dialog instead.
                if (isFromMainScreen)
                {
                    RemainUsageCheck(noUsagesRemainingAction, continueAction);
                }
                else
                {
                    if (NetworkHelper.IsOnline(this))
                    {
                        RemainUsageCheck(noUsagesRemainingAction, continueAction);
                    }
                    else
                    {
                        var tooltipDialog = new TooltipDialog(
                            this,
                            StringResource.oops,
                            StringResource.something_went_wrong_please_check_);
                        // Try again calls this method again with isFromMainScreen at its default
                        // of false, so the online check repeats until the device is online or the
                        // user cancels.
                        tooltipDialog.AddPositiveButton(
                            this,
                            StringResource.try_again,
                            () => CheckIfShouldShowLoginRegisterDialog(noUsagesRemainingAction, continueAction));
                        tooltipDialog.AddNegativeButton(
                            this,
                            StringResource.cancel,
                            null);
                        tooltipDialog.Show();
                    }
                }
            }
            else
            {
                if (continueAction is not null)
                {
                    continueAction();
                }
            }
        }

        private void RemainUsageCheck(Action noUsagesRemainingAction, Action continueAction)
        {
            var anonRedeliveryCounter = new SqlAnonRedeliveryCounter();
            string title;

            // Three outcomes: 0 remaining blocks and offers login; a count up to the warning limit
            // warns and then continues; a higher count continues with no dialog.
            int remainingUsages = anonRedeliveryCounter.GetRemainingUsages();

            // Here noUsagesRemainingAction becomes the dialog's not-now action, so closing the
            // dialog runs the caller's blocked path.
            if (remainingUsages == 0)
            {
                title = string.Format(
                    StringResource.you_have_used_all_of_your_redeliverys_, 
                    SqlAnonRedeliveryCounter.TotalUsagesPerToken);
                    ShowLoginRegisterDialog(title,
                    StringResource.log_in_or_register_to_book_more,
                    noUsagesRemainingAction);
            }           
            else if (remainingUsages <= SqlAnonRedeliveryCounter.UsagesLeftForDisplayWarning)
            {
                // Adds the plural suffix for counts above 1: 2 gives "s" and 1 gives an empty
                // string.
                string postfix = remainingUsages > 1 ? "s" : string.Empty;
                title = string.Format(
                    StringResource.you_have_n_redelivery_bookings_remaining_today,
                    remainingUsages, postfix);
                ShowLoginRegisterDialog(title,
                    StringResource.log_in_or_register_to_book_more,
                    continueAction);                
            }
            else
            {
                // A null continueAction is allowed and simply means nothing more happens.
                if (continueAction != null)
                {
                    continueAction();
                }
            }
        }

        public void ShowLoginRegisterDialog(string title, string body,
            Action notNowAction, bool confirmationScreenLoginPopup = false, string[] boldText = null)
        {
            // The dismiss button reads "Cancel" for the confirmation-screen popup and "Not now" in
            // every other case; either way it runs notNowAction if one is set.
            string notNowCancel = StringResource.not_now;
            if (confirmationScreenLoginPopup) { notNowCancel = StringResource.cancel; }

            var tooltipDialog = new TooltipDialog(
                this, title, body,
                null, null, false, false, notNowCancel,
                () =>
                {
                    notNowAction?.Invoke();
                }, false, boldText, false, true);

            tooltipDialog.AddPositiveButton(
                this,
                StringResource.log_in,
                () =>
                {
                    // From the confirmation screen login is opened on top of the current stack, so
                    // returning goes back to that screen; elsewhere the stack is cleared down to
                    // LoginActivity.
                    if (confirmationScreenLoginPopup)
                    {
                        TransitionHelper.StartActivity<LoginActivity>(
                            this, FooterViewType.None, TransitionAnimationType.None);
                    }
                    else
                    {
                        TransitionHelper.StartActivityClearSingleTop<LoginActivity>(
                            this, FooterViewType.None, TransitionAnimationType.None);
                    }
                });
            tooltipDialog.AddNegativeButton(
                this,
                StringResource.register,
                () => new RegisterTnCService(this).CheckAgreedTnC());
            tooltipDialog.Show();
        }

        /// <summary>
        /// Subclasses can override this to change back behaviour; the default records the back
        /// press and closes the activity without an animation.
        /// </summary>
        public virtual void OnBackClicked()
        {
            TealiumHelper.TrackBackButton();
            TransitionHelper.Finish(this, TransitionAnimationType.None);
        }

        protected async Task UpdateMailPieceSubscription(bool unsubscribe, string mailPieceId, string productName = "")
        {
            try
            {
                // The call is skipped when this mail piece is already marked in progress.
                // Otherwise both services are called one after the other, and a failure in the
                // first stops the second.
                if (!NetworkCallLockManager.IsMailPieceTrackInProgress(mailPieceId))
                {
                    var keyChainHelper = new KeyChainHelper();
                    string clientId = keyChainHelper.GetKeyChainValue("Redelivery ClientId").Key;
                    string userId = keyChainHelper.GetKeyChainValue(EncryptionStringResources.guid).Key;

                    var azureMailPieceService = new AzureMailPieceService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(this, clientId));
                    var lorviTraMailPieceService = new LorviTraMailPieceService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(this));

                    if (unsubscribe)
                    {
                        await azureMailPieceService.Unsubscribe(mailPieceId);
                        await lorviTraMailPieceService.Unsubscribe(userId, mailPieceId);
                    }
                    else
                    {
                        await azureMailPieceService.Subscribe(mailPieceId);
                        await lorviTraMailPieceService.Subscribe(userId, mailPieceId, productName);
                    }
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, "UpdateMailPieceSubscription");
            }
            finally
            {
                // The in-progress mark for mailPieceId is cleared on every exit, including after
                // an exception.
                NetworkCallLockManager.SetMailPieceTrackIsNotInProgress(mailPieceId);
            }
        }

        protected void UpdateFirebase()
        {
            // With no running instance, the upload service is started, unless its setup is already
            // under way; a running instance is asked to check and upload the device.
            if (UploadNetworkService.Instance == null)
            {
                if (!NetworkCallLockManager.IsUploadNetworkServiceSetupInProgress())
                {
                    Intent intent = new Intent(this, typeof(UploadNetworkService));
                    StartService(intent);
                }
            }
            else
            {
                UploadNetworkService.Instance.CheckAndUploadDevice();
            }
        }

        public HttpClient GetHttpClient()
        {
            return HttpClientHelper.Instance;
        }

        public bool DoesDeviceHaveActiveNetwork()
        {
            return NetworkHelper.IsOnline(this);
        }

        /// <summary>
        /// Public entry used by callers outside the two explicit interface implementations; it
        /// shows the loading dialog.
        /// </summary>
        public void StartedNetwork()
        {
            ShowLoadingDialog();
        }

        /// <summary>
        /// Calls made through INetworkAndHttpClient&lt;RefreshTokenResultModel&gt; get this empty
        /// body, so background token refreshes show no loading dialog.
        /// </summary>
        void INetworkAndHttpClient<RefreshTokenResultModel>.StartedNetwork()
        {

        }
        /// <summary>
        /// Service-message requests also get an empty body, so fetching messages on resume does not
        /// show the loading dialog.
        /// </summary>
        void INetworkAndHttpClient<ServiceMessagesModel>.StartedNetwork()
        {

        }

        public void FinishedNetwork()
        {
            HideLoadingDialog();
        }

        public void ShowLoadingDialog()
        {
            loadingDialog?.Show();
        }

        public void HideLoadingDialog()
        {
            loadingDialog?.Hide();
        }

        /// <summary>
        /// Refresh results are handled through TokenRefreshed rather than here, so this body is
        /// empty.
        /// </summary>
        void INetworkAndHttpClient<RefreshTokenResultModel>.Success(RefreshTokenResultModel model)
        {

        }

        void INetworkAndHttpClient<ServiceMessagesModel>.Success(ServiceMessagesModel model)
        {
            // The messages are cached with the current time, which ServiceMessageModel can use to
            // decide when the next refresh is allowed, and the app-review defaults are updated
            // from the same response.
            ServiceMessageModel.SetCachedServiceMessages(model.ServiceMessages, DateTime.Now, HttpClientHelper.Instance);
            AppReviewManager.Instance.SetApiDefaultValues(model.AppReview);
            var sqlMessageIsRead = new SqlInformationMessagesAlreadyDisplayed();
            // Cached messages for the message centre are compared against the local read store;
            // any one not yet read sets the new-message flag.
            var unreadInformationMessages = ServiceMessageModel.GetCachedServiceMessages(false, isRead: true)?.
                Where(x => sqlMessageIsRead.CheckIfMessageIsRead(x.ServiceMessageId) == false).ToList();
            bool newMessageInMessageCenter = unreadInformationMessages != null && unreadInformationMessages.Any();
            ServiceMessageModel.NewMessageInMessageCenter = newMessageInMessageCenter;
            // Only the home screen has a message-centre indicator to update, so the flag is pushed
            // to it directly; other screens just store it on ServiceMessageModel.
            if (this is HomeMainMenuActivity homePage)
            {
                homePage.NewMessageInMessageCenter(newMessageInMessageCenter);
            }
            // Shows the page's dialogs from the cache that was just refreshed, filtered by
            // suppression in the same way as the cached path.
            ShowServiceMessages();
        }

        /// <summary>
        /// Network failures are ignored here, so a failed service-message or token request shows no
        /// error on this screen.
        /// </summary>
        public void FailedNetwork(NetworkError model)
        {

        }

        public void LoggedIn(LoginResultModel model)
        {

        }

        /// <summary>
        /// Passes the model to the refresh overload of BaseTokenRefreshed, which saves the tokens
        /// and updates notifications and device upload.
        /// </summary>
        public void TokenRefreshed(RefreshTokenResultModel model)
        {
            BaseTokenRefreshed(model);
        }

        /// <summary>
        /// responseString is ignored here; guests get the login/register dialog and signed-in users
        /// are logged out, as BaseUnauthorisedRequest decides.
        /// </summary>
        public void UnauthorisedRequest(string responseString = null)
        {
            BaseUnauthorisedRequest();
        }

        public void UnvalidatedEmail()
        {

        }

        /// <summary>
        /// Expiry always logs the user out and marks the landing page to send them to login,
        /// whatever screen is showing.
        /// </summary>
        public void TokenExpired()
        {
            BaseTokenExpired();
        }

        public void VideoTokenExpired()
        {

        }
    }
}
