/*
 * Builds the dependency container and clears stored login tokens on first install or on the update
 * to a set version. It then refreshes remote configuration each time the app returns to the
 * foreground. OnCreate runs Initialize before the base call, then subscribes to the foreground
 * event and starts the monitoring SDK. On each foreground event, the main config and the hosted
 * config are fetched when their services allow a refresh, expired SQLite data is removed and
 * notification subscription is awaited. A successful main config is pushed into several singleton
 * managers, and AppConfigSettingsEnded lets other code wait for the first fetch to end.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Akamai;
using Autofac;
using Library.SelveTor.Portable.Network;
using ApiUrls = Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Interface;
using Microsoft.Maui.ApplicationModel;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.GreenCredentials;
using SelveTor.Droid.JourneyPennyBlack;
using SelveTor.Droid.Notification;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Adverts;
using Library.SelveTor.Shared.Promotions;
using SelveTor.Droid.AppUpdates;
using SelveTor.Droid.Base;

namespace SelveTor.Droid;

[Application]
public class App : Application
{
    /// <summary>
    /// Holds whichever activity was last passed to SetCurrentActivity; it stays null until some
    /// caller sets it.
    /// </summary>
    private Activity _currentActivity;

    /// <summary>
    /// Built once in Initialize; because of SingleInstance, every resolve of IRegistrationDetails
    /// from it returns the same object.
    /// </summary>
    public static IContainer Container { get; set; }

    public bool IsAnonomus { get; private set; }

    /// <summary>
    /// Completed once the first app config request has ended, with the config or without it.
    /// </summary>
    public TaskCompletionSource AppConfigSettingsEnded { get; } = new();

    /// <summary>
    /// Constructor with a JNI handle and ownership flag, used when the runtime creates the managed
    /// wrapper for the Java application object.
    /// </summary>
    public App(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { /* Leave empty */ }

    public override void OnCreate()
    {
        // The container and the token cleanup are done before the base startup runs and before the
        // foreground handler is attached.
        Initialize();

        base.OnCreate();

        LifeCycleObserver.Instance.OnAppEntersForeground += Observer_OnAppEntersForeground;

        CYFMonitor.InitializeSDK(this, ApiUrls.BaseUrl.GetProtectedSelveTorUrl()); 
        CYFMonitor.SetLogLevel(4);
    }

    private async void Observer_OnAppEntersForeground(object sender, EventArgs e)
    {
        if (LorviTraAppConfigService.CanRefreshConfigSettings())
        {
            // ContinueWith runs whether the fetch succeeds or throws, so the task always
            // completes; TrySetResult does nothing on later refreshes, so the task only reports
            // the first fetch. The call is not awaited and runs alongside the steps below.
            GetAppConfigSettings().ContinueWith(_ => AppConfigSettingsEnded.TrySetResult());
        }

        if (RmHostedAppConfigService.CanRefreshConfigSettings())
        {
            // Not awaited: the hosted config loads in the background while cleanup and
            // notification subscription go on.
            GetRmHostedAppConfigSettings();
        }

        new SqlRegistration().RemoveExpiredData();
        // The only awaited step, so the handler finishes after notification subscription
        // completes.
        await NotificationsManager.Instance.SubscribeNotificationsAsync();
    }

    public Activity GetCurrentActivity()
    {
        return this._currentActivity;
    }

    public void SetCurrentActivity(Activity currentActivity)
    {
        _currentActivity = currentActivity;
    }

    static void Initialize()
    {
        var builder = new ContainerBuilder();

        builder.RegisterType<RegistrationDetails>().As<IRegistrationDetails>().SingleInstance();

        Container = builder.Build();

        // Runs on every app start; the helper checks onboarding and version state to decide
        // whether anything is cleared.
        RemoveKeychainValuesOnFirstInstall();
    }

    private static void RemoveKeychainValuesOnFirstInstall()
    {
        // A first install clears all token keys. Otherwise, an update to version 10.0.0 also
        // clears tokens and resets the onboarding don't-show-again, terms and privacy agreements;
        // any other start leaves everything as it is.
        if (PreferencesHelper.GetOnboardingFirstInstall())
        {
            LoginTokenHelper.ClearAllTokenKeys(new KeyChainHelper());
        }
        else if (OnboardingHelper.IsUpdatingToVersion("10.0.0"))
        {
            LoginTokenHelper.ClearAllTokenKeys(new KeyChainHelper());
            PreferencesHelper.ResetOnboardingDontShowAgain();
            PreferencesHelper.ResetAgreedTnC(Application.Context);
            PreferencesHelper.ResetAgreedPrivacyPolicy(Application.Context);
        }
    }

    public async Task GetAppConfigSettings()
    {
        var keyChainHelper = new KeyChainHelper();
        // The client id is the Key of the keychain entry stored under "Gateway ClientId".
        var setId = keyChainHelper.GetKeyChainValue("Gateway ClientId").Key;
        var model = BaseHelper.CreateHttpHelperModel(this, setId, null, false);
        var lorviTraAppConfigService = new LorviTraAppConfigService(HttpClientHelper.Instance, model);
        // Sends the Android platform id, the OS SDK level and the app version so the server can
        // pick settings for this build.
        var result = await lorviTraAppConfigService
            .GetConfigSettings(
                (int)Library.SelveTor.Portable.Enums.Platform.Android,
                Build.VERSION.SdkInt.ToString(),
                AppInfo.Version.ToString());

        // Only a successful response with a body updates the managers; a null, failed or empty
        // response leaves them untouched.
        if (result != null && result.IsSuccess && result.ResponseBody != null)
        {
            GreenCredentialsManager.Instance.Init(result?.ResponseBody?.GreenCredentialsSettings);
            LorviTraGeneralSettingsManager.Instance.Init(result?.ResponseBody?.LorviTraGeneralSettings, true);
            PennyBlackManager.Instance.Init(result?.ResponseBody?.PennyBlackSettings, true);
            AdvertCardManager.Instance.Init(result.ResponseBody.AppAdverts, HttpClientHelper.Instance);
            PromotionCardManager.Instance.Init(result.ResponseBody.AppPromotions, HttpClientHelper.Instance);
            AppUpdateManager.Instance.SetSettings(result.ResponseBody.AppUpdateSettings);
        }
    }

    public async Task GetRmHostedAppConfigSettings()
    {
        var model = BaseHelper.CreateHttpHelperModel(this, null);
        // Uses the browser-impersonating HTTP client rather than the default instance used for the
        // main config.
        var rmHostedAppConfigService = new RmHostedAppConfigService(HttpClientHelper.ImpersonateBrowserInstance, model);
        var result = await rmHostedAppConfigService.GetConfigSettings();

        if (result != null && result.IsSuccess && result.ResponseBody != null)
        {
            // A null body would not get here, and Init also ignores null, so an existing hosted
            // config is never cleared by this call.
            RmHostedAppConfigManager.Instance.Init(result?.ResponseBody);
        }
    }
}
