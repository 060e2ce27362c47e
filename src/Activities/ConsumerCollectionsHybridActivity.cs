/*
 * Hosts the hybrid collections web journey, opening the booking page or, when the launcher asks
 * for it, the basket page. Each request sends the stored bearer token and email as headers. The
 * page reaches back through the selveTorEventHandler JavaScript object, which can switch back
 * navigation off and on. Hardware Back and the toolbar back both go through GoBack, which closes
 * the screen at the start of the history, on the payment thank-you page or on the basket page, and
 * otherwise steps back one page in web history.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.WebChromeClients;
using SelveTor.Droid.WebViewClients;
using Library.SelveTor.Portable.Network;
using ApiUrls = Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ConsumerCollectionsHybridActivity : WebViewBaseActivity, IJavascriptBackNavEventHandler
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// Switched by DisableBackNavigation and EnableBackNavigation; while it is true, GoBack
        /// does nothing on either back route.
        /// </summary>
        private bool isNavBackDisabled;

        protected override WebChromeClient SetWebChromeClient()
        {
            return new ConsumerCollectionsWebChromeClient(this);
        }

        protected override WebViewClient SetWebViewClient()
        {
            return new SendItemWebViewClient(this, loadingDialog);
        }

        protected override string SetWebViewUrl()
        {
            // The basket flag is read and then cleared from the intent; without it the booking
            // page is opened.
            if (Intent.GetBooleanExtra(KeyGoToMyBasketUrl, false))
            {
                IntentHelper.ClearKey(Intent, KeyGoToMyBasketUrl);
                return ApiUrls.HybridJourneysUrl.MyBasketUrl();
            }

            return ApiUrls.HybridJourneysUrl.BookCollectionUrl();
        }

        protected override void SetWebViewSettings()
        {
            // With multiple windows enabled, the page's requests to open new windows are passed to
            // the WebChromeClient returned above.
            webView.Settings.SetSupportMultipleWindows(true);
        }

        protected override void SetJavascriptHandler()
        {
            // The page calls this object under the name selveTorEventHandler, so renaming it breaks
            // the web side.
            webView.AddJavascriptInterface(new SelveTorEventHandler(this), "selveTorEventHandler");
        }

        protected override Dictionary<string, string> SetRequestHeaders()
        {
            // Missing key chain values are sent as empty strings, so neither header is ever null.
            var keyChain = new KeyChainHelper();
            var appToken = keyChain.GetKeyChainValue("Bearer").Key;
            var userEmail = keyChain.GetKeyChainValue("EmailAuth").Key;

            return new Dictionary<string, string>
            {
                { "X-Hybrid-Token", appToken ?? ""},
                { "X-Email-Address", userEmail ?? ""}
            };
        }

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {
                GoBack();
            }

            // Back is reported as handled whatever GoBack decided, so the base class never handles
            // it.
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }

        private void GoBack()
        {
            if (isNavBackDisabled)
                return;

            // Checks run in order: with no history the screen closes; the thank-you and basket
            // pages also close the screen instead of going back. The matches are case-insensitive
            // substrings, so any URL containing "/basket" counts.
            if (!WebViewCanGoBack())
            {
                Finish();
                return;
            }

            if (GetWebViewUrl().ToString().Contains("payment/thankyou", StringComparison.OrdinalIgnoreCase))
            {
                Finish();
                return;
            }

            if (GetWebViewUrl().ToString().Contains("/basket", StringComparison.OrdinalIgnoreCase))
            {
                Finish();
                return;
            }

            WebViewGoBack();
        }

        protected override bool JavascriptEnabled()
        {
            return true;
        }

        /// <summary>
        /// Besides setting the flag, the basket click is disabled and the toolbar back arrow is
        /// hidden, so no visible back route remains until EnableBackNavigation undoes all three.
        /// </summary>
        public void DisableBackNavigation()
        {
            isNavBackDisabled = true;
            DisableBasketClick(true);
            HideToolbarBackNav();
        }

        public void EnableBackNavigation()
        {
            isNavBackDisabled = false;
            DisableBasketClick(false);
            ShowToolbarBackNav();
        }

        public override void OnBackClicked()
        {
            // The toolbar back follows the same rules as the hardware Back key.
            GoBack();
            return;
        }

    }
}
