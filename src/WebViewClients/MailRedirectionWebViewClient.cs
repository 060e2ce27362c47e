/*
 * Hides the loading dialog after each page finishes and decides per request whether a URL stays in
 * the web view or goes to an external browser.
 */
using Android.App;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using Android.Webkit;

namespace SelveTor.Droid.WebViewClients;

class MailRedirectionWebViewClient : MosaicWebViewBaseClient
{
    public MailRedirectionWebViewClient(Activity activity, LoadingDialog loadingDialog) :
        base(activity, loadingDialog)
    { }

    public override void OnPageFinished(WebView view, string url)
    {
        base.OnPageFinished(view, url);

        LoadingDialog?.Hide();
    }

    /// <summary>
    /// Redirection pages stay inside the web view. Any other non-blank URL is opened in an external
    /// browser as it is.
    /// </summary>
    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        // A null request or a blank URL falls through to false, so the web view handles it itself.
        if (request is not null)
        {
            if (!string.IsNullOrWhiteSpace(request.Url?.ToString()))
            {
                string requestUrl = request.Url.ToString();
                // The prefix match ignores case. A URL starting with either redirection resource
                // string stays in the view; any other URL is opened externally, and returning true
                // stops the in-view load.
                if (!requestUrl.StartsWith(UrlStringResource.selvetor_redirection, StringComparison.OrdinalIgnoreCase)
                && !requestUrl.StartsWith(UrlStringResource.selvetor_personal_redirection, StringComparison.OrdinalIgnoreCase))
                {
                    OpenLinkInExternalBrowser(requestUrl);
                    return true;
                }
            }
        }

        return false;
    }
}
