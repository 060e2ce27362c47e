/*
 * Keeps thank-you pages inside the web view and sends any other link to an external browser,
 * hiding the loading dialog once a page finishes.
 */
using Android.App;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using Android.Webkit;

namespace SelveTor.Droid.WebViewClients;

class CompetitionWebViewClient : MosaicWebViewBaseClient
{
    public CompetitionWebViewClient(Activity activity, LoadingDialog loadingDialog) :
        base(activity, loadingDialog)
    { }

    public override void OnPageFinished(WebView view, string url)
    {
        base.OnPageFinished(view, url);

        LoadingDialog?.Hide();
    }

    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        // Returning false lets the web view load the URL itself; this covers a null URL, a blank
        // one or one containing "thank-you" in any case.
        if (request?.Url is null)
        {
            return false;
        }

        string requestUrl = request.Url.ToString();

        if (string.IsNullOrWhiteSpace(requestUrl) || requestUrl.Contains("thank-you", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Returning true cancels the in-view load, since the link was handed to an external
        // browser.
        OpenLinkInExternalBrowser(requestUrl);
        return true;
    }
}
