/*
 * Shows a competition web page in a portrait web view with JavaScript turned on. The URL and
 * toolbar title come from RmHostedAppConfigManager, and TealiumConsentHelper adds the user's
 * consent category ids to the URL. Both the toolbar back action and the hardware Back key close
 * the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Managers;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.WebViewClients;
using System;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class CompetitionActivity : WebViewBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string SetWebViewUrl()
        {
            // If no config instance is available, null is passed on to the consent helper as the
            // URL.
            return TealiumConsentHelper.AppendConsentCategoryIdsToUrl(RmHostedAppConfigManager.Instance?.CompetitionUrl);
        }

        protected override string ToolBarTitle => RmHostedAppConfigManager.Instance?.CompetitionTitle;

        protected override bool JavaScriptEnabled => true;

        protected override void SetWebViewSettings()
        {
            webView.Settings.JavaScriptEnabled = true;
        }

        protected override WebViewClient SetWebViewClient()
        {
            // The web view client receives loadingDialog from the base class along with this
            // activity.
            return new CompetitionWebViewClient(this, loadingDialog);
        }

        public override void OnBackClicked()
        {
            Finish();
        }

        /// <summary>
        /// Other keys get their default handling; Back always closes the screen instead of going
        /// back in web history.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {
                Finish();
            }
            // Back is reported as handled so the base class does not also act on it; the Up event
            // of Back is consumed without calling Finish.
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }
    }
}
