/*
 * Shows a web view in one of two modes, chosen by whether the intent carries a buy-barcode-stamp
 * URL. Without that URL it loads the Sunday upgrade address built from the barcode parser, sends
 * token and email headers, and uses the StampUpgrade client. With it, it loads the given URL and
 * uses the shop client and title. The page's script can switch back navigation on or off through
 * the registered JavaScript handler. A global layout listener hides the footer while the soft
 * keyboard is open.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.PennyBlack;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.WebViewClients;
using ApiUrls = Library.SelveTor.Portable.Network.ApiUrls;

namespace SelveTor.Droid.JourneyPennyBlack;

[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
public class PB5WebviewActivity : WebViewBaseActivity, IJavascriptBackNavEventHandler, ViewTreeObserver.IOnGlobalLayoutListener
{
	public static string KeyBuyBarcodeStampUrl = "key_buy_barcode_stamp_url";
	private bool _isNavBackDisabled;
	private string _buyBarcodeStampUrl;

	private LinearLayout _wrapper;
	private bool _isKeyboardShowing;

    public override TealiumViewType ViewToTrackOnRender => null;

    protected override void OnCreate(Bundle savedInstanceState)
    {
	    // Set the required base urls to display based on user action
	    if (IntentHelper.ContainsKey(Intent, KeyBuyBarcodeStampUrl))
	    {
		    // This is read before base.OnCreate, so the mode is already known if the base calls
		    // the Set* overrides during creation.
		    _buyBarcodeStampUrl = Intent.GetStringExtra(KeyBuyBarcodeStampUrl);
		    IntentHelper.ClearKey(Intent, KeyBuyBarcodeStampUrl);
	    }

	    base.OnCreate(savedInstanceState);
	    _wrapper = FindViewById<LinearLayout>(Resource.Id.rr_webview_wrapper);
	    _wrapper.ViewTreeObserver.AddOnGlobalLayoutListener(this);
    }

    protected override Android.Webkit.WebViewClient SetWebViewClient()
    {
	    // A null or empty URL selects StampUpgrade, following the same test used for the title and
	    // URL.
	    return new PennyBlackWebViewClient(this, loadingDialog,
		    string.IsNullOrEmpty(_buyBarcodeStampUrl) ?
			    Enums.PennyBlackWebViewClientType.StampUpgrade :
			    Enums.PennyBlackWebViewClientType.SelveTorShop
	    );
    }

    protected override string SetToolBarTitle()
    {
	    return string.IsNullOrEmpty(_buyBarcodeStampUrl) ?
		    StringResource.upgrade_to_sunday_delivery :
		    StringResource.selvetor_shop;
    }

    protected override string SetWebViewUrl()
    {
	    return string.IsNullOrEmpty(_buyBarcodeStampUrl)
		    ? ApiUrls.PennyBlackUrl.GetSundayUpgradeUrl(PBBaseActivity.barcodeParser)
		    : _buyBarcodeStampUrl;
    }

    protected override void SetJavascriptHandler()
    {
	    // Registered under the name that the page's script calls; it receives this activity to
	    // drive Enable/DisableBackNavigation.
	    webView.AddJavascriptInterface(new SelveTorEventHandler(this), "selveTorEventHandler");
    }

	protected override Dictionary<string, string> SetRequestHeaders()
	{
		var headers = new Dictionary<string, string>();

		// Headers are added only in upgrade mode. Missing keychain values are sent as empty
		// strings, so both headers are always present in that mode.
		if (string.IsNullOrEmpty(_buyBarcodeStampUrl))
		{
			// Pass back the Api Token and E-Mail to PBShop
			var keychainHelper = new KeyChainHelper();
			var tokenKey = keychainHelper.GetKeyChainValue("Bearer").Key;
			var emailKey = keychainHelper.GetKeyChainValue("EmailAuth").Key;
			headers.Add("X-Hybrid-Token", tokenKey ?? "");
			headers.Add("X-Email-Address", emailKey ?? "");
		}


		return headers;
	}

	public void EnableBackNavigation()
	{
		_isNavBackDisabled = false;
		ShowToolbarBackNav();
	}

	protected override bool JavascriptEnabled()
    {
        return true;
    }

    public void DisableBackNavigation()
    {
        _isNavBackDisabled = true;
        HideToolbarBackNav();
    }

    protected override void SetWebViewSettings()
    {
	    webView.Settings.SetSupportMultipleWindows(true);
    }

    /// <summary>
    /// Back returns true for both key down and key up, so the base never sees it. GoBack runs only
    /// on the down event, once per press.
    /// </summary>
    public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
    {
	    // Back is handled here; every other key goes on to the base class.
	    if (e.Action == KeyEventActions.Down && keyCode == Keycode.Back)
	    {
		    GoBack();
	    }

	    return keyCode == Keycode.Back || base.OnKeyDown(keyCode, e);
    }

    /// <summary>
    /// When navigation is disabled, Back does nothing. With no history, or when the URL contains
    /// payment/thankyou or /basket (in any case, for example ".../Basket"), the activity finishes
    /// instead of stepping back through web history.
    /// </summary>
    private void GoBack()
    {
	    if (_isNavBackDisabled)
	    {
		    return;
	    }

	    if (!WebViewCanGoBack())
	    {
		    Finish();
	    }
	    else if (GetWebViewUrl().Contains("payment/thankyou", StringComparison.OrdinalIgnoreCase))
	    {
		    Finish();
	    }
	    else if (GetWebViewUrl().Contains("/basket", StringComparison.OrdinalIgnoreCase))
	    {
		    Finish();
	    }
	    else
	    {
		    WebViewGoBack();
	    }
    }

    /// <summary>
    /// Detects the keyboard from the visible frame. For example, a root height of 2000 with a
    /// visible bottom of 1200 gives 800, which is more than 300 (15%), so the keyboard counts as
    /// shown. The flag toggles the footer only when this state changes.
    /// </summary>
    public void OnGlobalLayout()
    {
	    Rect r = new Rect();
	    _wrapper.GetWindowVisibleDisplayFrame(r);
	    int screenHeight = _wrapper.RootView.Height;

	    // r.bottom is the position above soft keypad or device button.
	    // If keypad is shown, the r.bottom is smaller than that before.
	    int keypadHeight = screenHeight - r.Bottom;

	    if (keypadHeight > screenHeight * 0.15)
	    {
		    if (!_isKeyboardShowing)
		    {
			    _isKeyboardShowing = true;
			    HideFooter();
		    }
		    
	    }
	    else
	    {
		    // Keyboard is hidden
		    if (_isKeyboardShowing)
		    {
			    _isKeyboardShowing = false;
                ShowFooter();
		    }
	    }
    }

    public override void OnBackClicked()
    {
	    GoBack();
    }
}
