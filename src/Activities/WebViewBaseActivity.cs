using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// A screen showing one web page under the toolbar and above the footer. OnCreate asks the
    /// hooks below for the title, settings, clients, script handler, URL and headers, in that order,
    /// and loads the page; so a subclass sets whatever its hooks read before calling base.OnCreate.
    /// The title comes from the "tv_title" extra unless the screen names one; "set_basket_icon"
    /// shows the basket button, which opens the basket page in the same web view.
    /// </summary>
    public abstract class WebViewBaseActivity : BaseActivity
    {
        public const string KeyGoToMyBasketUrl = "go_to_my_basket_url";
        public const string KeyTitle = "tv_title";
        public const string KeySetBasketIcon = "set_basket_icon";

        protected WebView webView;
        private CustomToolbar toolbar;
        private View footerContainer;

        protected virtual string ToolBarTitle => Intent?.GetStringExtra(KeyTitle);

        protected virtual bool JavaScriptEnabled => false;

        /// <summary>Pages shown over a journey close with a close button instead of the back arrow.</summary>
        protected virtual bool ShowCloseButton => false;

        protected abstract string SetWebViewUrl();

        protected virtual string SetToolBarTitle() => ToolBarTitle;

        protected virtual bool JavascriptEnabled() => JavaScriptEnabled;

        protected virtual WebViewClient SetWebViewClient() => new MosaicWebViewBaseClient(this, loadingDialog);

        protected virtual WebChromeClient SetWebChromeClient() => new WebChromeClientBase(this);

        /// <summary>Settings beyond JavaScript; none by default.</summary>
        protected virtual void SetWebViewSettings()
        {
        }

        /// <summary>The page's script bridge; pages have none by default.</summary>
        protected virtual void SetJavascriptHandler()
        {
        }

        /// <summary>Headers sent with the first page (and the basket page).</summary>
        protected virtual Dictionary<string, string> SetRequestHeaders() => new Dictionary<string, string>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_webview_base);

            bool showBasket = Intent.GetBooleanExtra(KeySetBasketIcon, false);
            toolbar = new CustomToolbar(this, SetToolBarTitle(), onRightClick: showBasket ? MyBasketClick : null, showCloseButton: ShowCloseButton);
            if (showBasket)
            {
                toolbar.iv_right.SetImageResource(Resource.Drawable.icn_basket);
                toolbar.iv_right.ContentDescription = StringResource.basket;
            }
            AccView = toolbar.GetLeftView();

            // Guests have no footer on web pages, as on the accessibility page.
            footerContainer = FindViewById<View>(Resource.Id.frame_layout_footer);
            if (LoginTokenHelper.IsAnonymousUser)
            {
                footerContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                footer = new Footer(this, thisViewType);
            }

            webView = FindViewById<WebView>(Resource.Id.web_view);
            webView.Settings.JavaScriptEnabled = JavascriptEnabled();
            SetWebViewSettings();
            webView.SetWebViewClient(SetWebViewClient());
            webView.SetWebChromeClient(SetWebChromeClient());
            SetJavascriptHandler();
            LoadPage(SetWebViewUrl());
        }

        /// <summary>
        /// Loads a page with the screen's headers and the app's URL parameters; with no address
        /// there is nothing to show, so the user is told and the screen closes.
        /// </summary>
        private void LoadPage(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.sorry_there_was_a_problem_, Finish);
                return;
            }

            loadingDialog.Show();
            webView.LoadUrl(LinkHelper.AppendUrlParameters(url), SetRequestHeaders());
        }

        private void MyBasketClick()
        {
            LoadPage(HybridJourneysUrl.MyBasketUrl());
        }

        protected string GetWebViewUrl() => webView?.Url;

        protected bool WebViewCanGoBack() => webView?.CanGoBack() ?? false;

        protected void WebViewGoBack() => webView?.GoBack();

        /// <summary>The basket stays on screen but does nothing while the page locks navigation.</summary>
        protected void DisableBasketClick(bool disable)
        {
            toolbar.iv_right.Enabled = !disable;
        }

        protected void HideToolbarBackNav() => toolbar.iv_left.Visibility = ViewStates.Invisible;

        protected void ShowToolbarBackNav() => toolbar.iv_left.Visibility = ViewStates.Visible;

        protected void HideFooter() => footerContainer.Visibility = ViewStates.Gone;

        /// <summary>Guests never get the footer back.</summary>
        protected void ShowFooter()
        {
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                footerContainer.Visibility = ViewStates.Visible;
            }
        }
    }
}
