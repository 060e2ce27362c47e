using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Adverts;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.FirebaseMessaging;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The launcher. It keeps any link or push it was opened with for the next screen, then routes:
    /// home when the stored login can be kept, else the landing page. LogUserOut brings every
    /// screen back here (ClearTop | SingleTop), so it routes again on a new intent.
    /// </summary>
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https", DataPathPatterns = new[] { ".*track-your-item.*", ".*tracking-results/.*", ".*collection.*", ".*downloadapp.*", ".*change-your-delivery-options.*", ".*epop.*" })]
    public class SplashActivity : BaseActivity
    {
        private bool routed;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.splash);
            AppReviewManager.Instance.Init();
            Route(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
            Route(intent);
        }

        /// <summary>
        /// Coming back here with Back from the first screen leaves the app.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (routed)
            {
                Finish();
            }
        }

        private async void Route(Intent intent)
        {
            routed = false;
            if (intent?.Data != null)
            {
                AppLinkManager.CreateUriReferenceData(intent.Data);
            }
            else if (IntentHelper.ContainsKey(intent, FirebaseMessageService.KeyTrackingNumber))
            {
                AppLinkManager.CreateFirebaseReferenceData(intent.GetStringExtra(FirebaseMessageService.KeyTrackingNumber));
            }
            else if (IntentHelper.ContainsKey(intent, FirebaseMessageService.KeyEpopReferenceNumber))
            {
                AppLinkManager.CreateEpopReferenceData(intent.GetStringExtra(FirebaseMessageService.KeyEpopReferenceNumber));
            }

            bool loggedIn = await KeepMeLoggedInTakeMeToHomeMainMenu(this);
            LoginTokenHelper.IsAnonymousUser = !loggedIn;
            if (loggedIn)
            {
                // Home reads the adverts once, so the app config that App asks for arrives (or fails) first.
                await ((App)Application).AppConfigSettingsEnded.Task;
            }
            routed = true;
            if (loggedIn)
            {
                TransitionHelper.StartActivity<HomeMainMenuActivity>(this, FooterViewType.Home);
            }
            else
            {
                TransitionHelper.StartActivity<MainLandingPageActivity>(this, FooterViewType.Hide);
            }
        }
    }
}
