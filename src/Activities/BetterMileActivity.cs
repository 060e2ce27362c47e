/*
 * Shows a web page whose URL is passed to the activity in an intent extra. The URL is stored
 * before base setup runs and is then handed back through SetWebViewUrl. The web view is configured
 * with JavaScript and DOM storage, and a BetterMileWebViewClient that gets the loading dialog.
 * Both the toolbar back action and the hardware Back key close the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tools;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, 
        WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class BetterMileActivity : WebViewBaseActivity
    {
        string _betterMileUrl;

        public const string BetterMileUrlIntentKey = "BetterMileUrlIntentKey";
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The URL is read before base.OnCreate, so it is already set if base setup asks
            // SetWebViewUrl for it. If the extra is absent, _betterMileUrl stays null.
            if (IntentHelper.ContainsKey(Intent, BetterMileUrlIntentKey))
            {
                _betterMileUrl = Intent.GetStringExtra(BetterMileUrlIntentKey);
                // Removes the key once read, so the intent no longer carries the URL.
                IntentHelper.ClearKey(Intent, BetterMileUrlIntentKey);
            }
            base.OnCreate(savedInstanceState);
        }
        
        public override TealiumViewType ViewToTrackOnRender => null;
        
        protected override string SetWebViewUrl() => _betterMileUrl;
        protected override string ToolBarTitle => StringResource.live_tracking;
        protected override bool JavaScriptEnabled => true;
        /// <summary>
        /// Turns on JavaScript and DOM storage on the shared web view.
        /// </summary>
        protected override void SetWebViewSettings()
        {
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
        }
        
        protected override WebViewClient SetWebViewClient() => new BetterMileWebViewClient(this, loadingDialog);
        
        /// <summary>
        /// The toolbar back action finishes the screen directly.
        /// </summary>
        public override void OnBackClicked() => Finish();
        
        /// <summary>
        /// Back closes the screen instead of going back in the web view's history. Other keys go on
        /// to the base handler.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {                
                Finish();
            }

            // Back returns true on both its down and up events, so the base handler never sees it.
            // Only the down event calls Finish. Example: a Back up event returns true and does
            // nothing.
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }
    }
}
