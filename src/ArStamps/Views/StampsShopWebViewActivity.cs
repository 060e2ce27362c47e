/*
 * Shows the shop page in a portrait web view activity, giving the base activity a title, the URL
 * from StampsUrl.GetShopUrl and JavaScript turned on. Back, from both the hardware key and the
 * toolbar button, finishes the activity instead of paging back, and the keyboard is dismissed on
 * destroy.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Models.LookUps;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using Library.SelveTor.Shared.Encryption;
using Java.Lang;
using System.Net.Http;
using System.Net.Http.Headers;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.ArStamps.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class StampsShopWebViewActivity : WebViewBaseActivity
    {
        /// <summary>
        /// Supplies no view type for render tracking.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string SetToolBarTitle()
        {
            return StringResource.selvetor_shop;
        }

        protected override string SetWebViewUrl()
        {
            return StampsUrl.GetShopUrl();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KeyboardHelper.DismissKeyboard(this);
        }

        protected override bool JavascriptEnabled()
        {
            return true;
        }

        /// <summary>
        /// Back closes the shop instead of moving back through web history. Other keys keep their
        /// default behaviour.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if(e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
            {
                Finish();
            }
            // Back is reported as handled for both its down and its up events, so the base class
            // never receives it. Finish runs only on the down event, and every other key goes to
            // the base handler.
            return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
        }

        public override void OnBackClicked()
        {
            Finish();
        }
    }
}
