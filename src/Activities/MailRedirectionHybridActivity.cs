using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The mail redirection service's pages (for someone moving home); its client keeps only those
    /// pages in the app. Back steps back through them and closes on the first.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MailRedirectionHybridActivity : WebViewBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string SetWebViewUrl() => UrlStringResource.selvetor_redirection;

        protected override bool JavascriptEnabled() => true;

        protected override void SetWebViewSettings()
        {
            webView.Settings.DomStorageEnabled = true;
        }

        protected override WebViewClient SetWebViewClient() => new MailRedirectionWebViewClient(this, loadingDialog);

        public override void OnBackClicked()
        {
            if (WebViewCanGoBack())
            {
                WebViewGoBack();
                return;
            }

            Finish();
        }
    }
}
