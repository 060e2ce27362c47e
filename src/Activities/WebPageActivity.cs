using Android.OS;
using Android.Webkit;
using SelveTor.Droid.Base;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// A page of the app's own site shown in the app under a title, closed with the toolbar's
    /// close button; Back goes back in the page's history first.
    /// </summary>
    public abstract class WebPageActivity : BaseActivity
    {
        private WebView webView;

        protected abstract string PageTitle { get; }

        protected abstract string PageUrl { get; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_web_page);
            new CustomToolbar(this, PageTitle, onAccountBackPressedAction: () => TransitionHelper.Finish(this, TransitionAnimationType.SlideUpDown), showCloseButton: true);
            webView = FindViewById<WebView>(Resource.Id.web_view);
            webView.SetWebViewClient(new WebViewClient());
            webView.LoadUrl(LinkHelper.AppendUrlParameters(PageUrl));
        }

        public override void OnBackClicked()
        {
            if (webView?.CanGoBack() == true)
            {
                webView.GoBack();
            }
            else
            {
                base.OnBackClicked();
            }
        }
    }
}
