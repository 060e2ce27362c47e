using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// The web page that amends the collection booked with an order (extra transaction_id). It is
    /// opened as a new task, so leaving it returns to the purchase history.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class TransactionHistoryHybridActivity : WebViewBaseActivity, IJavascriptBackNavEventHandler
    {
        public const string KeyTransactionId = "transaction_id";

        private bool isNavBackDisabled;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override WebChromeClient SetWebChromeClient() => new WebChromeClientBase(this);

        protected override WebViewClient SetWebViewClient() => new SendItemWebViewClient(this, loadingDialog);

        protected override string SetWebViewUrl() => MyHistoryUrl.AmendCollection(Intent.GetStringExtra(KeyTransactionId));

        protected override void SetWebViewSettings()
        {
            webView.Settings.SetSupportMultipleWindows(true);
        }

        protected override void SetJavascriptHandler()
        {
            webView.AddJavascriptInterface(new SelveTorEventHandler(this), "selveTorEventHandler");
        }

        /// <summary>
        /// The page knows the user by the app's token and e-mail, sent empty when missing.
        /// </summary>
        protected override Dictionary<string, string> SetRequestHeaders()
        {
            var keyChain = new KeyChainHelper();
            return new Dictionary<string, string>
            {
                { "X-Hybrid-Token", keyChain.GetKeyChainValue("Bearer").Key ?? "" },
                { "X-Email-Address", keyChain.GetKeyChainValue("EmailAuth").Key ?? "" }
            };
        }

        protected override bool JavascriptEnabled() => true;

        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {
                GoBack();
            }
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }

        public override void OnBackClicked() => GoBack();

        /// <summary>
        /// Ignored while the page has locked it; the first page and the confirmation close the
        /// journey back to the purchase history.
        /// </summary>
        private void GoBack()
        {
            if (isNavBackDisabled)
            {
                return;
            }
            if (!WebViewCanGoBack() || GetWebViewUrl().ToString().Contains("payment/thankyou", StringComparison.OrdinalIgnoreCase))
            {
                TransitionHelper.StartActivityClearSingleTop<MyHistoryActivity>(this, thisViewType);
                Finish();
                return;
            }
            WebViewGoBack();
        }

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
    }
}
