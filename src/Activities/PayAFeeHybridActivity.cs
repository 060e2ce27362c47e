using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Paying a fee owed on an item (customs, surcharge) in the hybrid web journey, signed in with
    /// the app's token like the send journey. Back steps back through the journey's pages and
    /// closes on the first page or once paid.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class PayAFeeHybridActivity : WebViewBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string SetWebViewUrl() => HybridJourneysUrl.PayAFeeUrl();

        protected override bool JavascriptEnabled() => true;

        protected override void SetWebViewSettings()
        {
            webView.Settings.DomStorageEnabled = true;
        }

        protected override WebViewClient SetWebViewClient() => new SendItemWebViewClient(this, loadingDialog);

        protected override void SetJavascriptHandler()
        {
            webView.AddJavascriptInterface(new SelveTorEventHandler(this), "selveTorEventHandler");
        }

        protected override Dictionary<string, string> SetRequestHeaders()
        {
            var keyChain = new KeyChainHelper();
            return new Dictionary<string, string>
            {
                { "X-Hybrid-Token", keyChain.GetKeyChainValue("Bearer").Key ?? "" },
                { "X-Email-Address", keyChain.GetKeyChainValue("EmailAuth").Key ?? "" }
            };
        }

        public override void OnBackClicked()
        {
            if (!WebViewCanGoBack() || (GetWebViewUrl()?.Contains("payment/thankyou", StringComparison.OrdinalIgnoreCase) ?? true))
            {
                Finish();
                return;
            }

            WebViewGoBack();
        }
    }
}
