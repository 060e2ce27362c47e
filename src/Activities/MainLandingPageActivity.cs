using Android.App;
using Android.Content.PM;
using Android.OS;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyLogin;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The first screen when no login can be kept: log in, register, or continue as a guest, each
    /// once the terms are agreed (the start routes home only with them agreed).
    /// A session that ended (SendUserToLoginPage) goes straight on to the login page, and a
    /// deleted account (ShowAccountDeletionDialog) is confirmed once.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainLandingPageActivity : BaseActivity
    {
        public static bool SendUserToLoginPage { get; set; }

        public static bool ShowAccountDeletionDialog { get; set; }

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Anon_LandingPage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.main_landing_page);

            var login = FindViewById<ButtonPrimary>(Resource.Id.btn_login);
            login.Text = StringResource.log_in;
            login.Click += (s, e) => new AnonTnCService(this, () => TransitionHelper.StartActivity<LoginActivity>(this)).CheckAgreedTnC();
            var register = FindViewById<ButtonSecondary>(Resource.Id.btn_register);
            register.Text = StringResource.register;
            register.Click += (s, e) => new RegisterTnCService(this).CheckAgreedTnC();
            var guest = FindViewById<ButtonTransparent>(Resource.Id.btn_continue_as_guest);
            guest.Text = StringResource.continue_as_guest;
            guest.Click += (s, e) => new AnonTnCService(this, () => TransitionHelper.StartActivity<GuestMainMenuActivity>(this, FooterViewType.GuestHome)).CheckAgreedTnC();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (ShowAccountDeletionDialog)
            {
                ShowAccountDeletionDialog = false;
                TooltipDialog.ShowOkDialog(this, StringResource.account_deleted, StringResource.your_account_has_been_deleted);
            }
            else if (SendUserToLoginPage)
            {
                SendUserToLoginPage = false;
                TransitionHelper.StartActivity<LoginActivity>(this);
            }
        }

        public override void OnBackClicked()
        {
            MoveTaskToBack(true);
        }
    }
}
