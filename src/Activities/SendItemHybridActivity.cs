/*
 * Runs a send-item journey inside a WebView. OnCreate picks the start URL from intent extras
 * before handing over to the base activity, and the overrides supply the web settings, a
 * JavaScript bridge, request headers and the clients. Both the hardware Back key and the toolbar
 * back button go through GoBack, which either steps back in web history or closes the activity.
 * DisableBackNavigation and EnableBackNavigation switch that path off and on, together with the
 * basket click and the toolbar back arrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network;
using ApiUrls = Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden
    )]
    public class SendItemHybridActivity : WebViewBaseActivity, IJavascriptBackNavEventHandler
    {
        /// <summary>
        /// Assigned in every OnCreate branch and returned unchanged by SetWebViewUrl.
        /// </summary>
        private string _url;
        private readonly string _baseStoreFeedUrl = ApiUrls.HybridJourneysUrl.SendItemUrl();
        private readonly string _myBasketUrl = ApiUrls.HybridJourneysUrl.MyBasketUrl();
        private bool _isNavBackDisabled = false;

        public const string ParcelFormat = "parcel_format";
        public const string SendSimilarKey = "send_similar_item";

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override WebViewClient SetWebViewClient()
        {
            return new SendItemWebViewClient(this, loadingDialog);
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            if (IntentHelper.ContainsKey(Intent, ParcelFormat))
            {
                var packageFormatIdentifier = Intent.GetStringExtra(ParcelFormat);
                // For example, a format extra of "large" gives the base URL followed by
                // "&format=large".
                _url = $"{_baseStoreFeedUrl}&format={packageFormatIdentifier}";
                IntentHelper.ClearKey(Intent, ParcelFormat);
            }
            else if (IntentHelper.ContainsKey(Intent, SendSimilarKey))
            {
                Shipment shipment = JsonHelper.Deserialize<Shipment>(Intent.GetStringExtra(SendSimilarKey));
                // A null shipment, or one with no packages, leaves an empty value, giving a URL
                // that ends in "&format=".
                _url = $"{_baseStoreFeedUrl}&format={shipment?.Packages?.FirstOrDefault()?.PackageFormatIdentifier}";
                IntentHelper.ClearKey(Intent, ParcelFormat);
            }
            else if (Intent.GetBooleanExtra(KeyGoToMyBasketUrl, false))
            {
                _url = _myBasketUrl;
                IntentHelper.ClearKey(Intent, KeyGoToMyBasketUrl);
            }
            else
            {
                _url = _baseStoreFeedUrl;
            }

            // Runs last, once _url has been set by one of the branches above.
            base.OnCreate(savedInstanceState);
        }

        protected override void SetWebViewSettings()
        {
            webView.Settings.SetSupportMultipleWindows(true);
            webView.Settings.DomStorageEnabled = true;
        }

        protected override void SetJavascriptHandler()
        {
            webView.AddJavascriptInterface(new SelveTorEventHandler(this), "selveTorEventHandler");
        }

        protected override string SetWebViewUrl()
        {
            return _url;
        }

        protected override Dictionary<string, string> SetRequestHeaders()
        {
            KeyChainHelper keyHelper = new KeyChainHelper();

            // A missing value is sent as an empty header value rather than leaving the header out.
            string oliverToken = keyHelper.GetKeyChainValue("Bearer").Key;
            string emailAuth = keyHelper.GetKeyChainValue("EmailAuth").Key;

            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "X-Hybrid-Token", oliverToken ?? "" },
                { "X-Email-Address", emailAuth ?? ""  }
            };

            return headers;
        }

        /// <summary>
        /// Back is consumed here; other keys go on to the base class.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // GoBack runs only on the Down action, so one press does not trigger it twice.
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {
                GoBack();
            }

            // Back is reported as handled for both Down and Up, so the base class never sees it.
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }

        private void GoBack()
        {
            string url = GetWebViewUrl();
            // While disabled, Back does nothing and the current page stays.
            if (_isNavBackDisabled)
            {
                return;
            }

            // The activity closes instead of stepping back when there is no history, the URL is
            // blank, or the URL contains either path (in any case). For example, Back on a page
            // containing "payment/thankyou" finishes the activity.
            if (!WebViewCanGoBack() || string.IsNullOrWhiteSpace(url)
                || url.Contains("send/youritem", StringComparison.OrdinalIgnoreCase)
                || url.Contains("payment/thankyou", StringComparison.OrdinalIgnoreCase))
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

        protected override WebChromeClient SetWebChromeClient()
        {
            return new WebChromeClientBase(this);
        }

        public void DisableBackNavigation()
        {
            // Only EnableBackNavigation resets this flag, so Back stays blocked until it is
            // called.
            _isNavBackDisabled = true;

            DisableBasketClick(true);
            HideToolbarBackNav();
        }

        public void EnableBackNavigation()
        {
            _isNavBackDisabled = false;

            DisableBasketClick(false);
            ShowToolbarBackNav();
        }

        public override void OnBackClicked()
        {
            // The toolbar button follows the same rules as the hardware Back key.
            GoBack();
        }
    }
}
