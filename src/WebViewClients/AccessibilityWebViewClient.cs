using Android.Graphics;
using Android.Webkit;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Resources;
using Android.App;
using Android.Content;
using Library.SelveTor.Shared.Encryption;

namespace SelveTor.Droid.WebViewClients;

/// <summary>
/// A web view client that hides the loading dialog when loading ends and sends load failures to an
/// error dialog that closes the activity.
/// </summary>
class AccessibilityWebViewClient : MosaicWebViewBaseClient
{
    public AccessibilityWebViewClient(Activity activity, LoadingDialog loadingDialog = null) :
        base(activity, loadingDialog)
    { }

    public override void OnPageFinished(WebView view, string url)
    {
        base.OnPageFinished(view, url);

        LoadingDialog?.Hide();
    }

    // This is used to stop ERR_BLOCKED_BY_ORB error - see https://stackoverflow.com/questions/55371601/android-webview-gets-webresourceerror-net-err-blocked-by-orb
    public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
    {
        LoadingDialog?.Hide();
        return base.ShouldInterceptRequest(view, request);
    }

    public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
    {
        // Timeouts, or a null error, only hide the loader.
        // Other errors close the page through the dialog.
        if (error != null && error.ErrorCode != ClientError.Timeout)
        {
            ShowError();
        }
        else
        {
            LoadingDialog?.Hide();
        }

        base.OnReceivedError(view, request, error);
    }

    /// <summary>
    /// On API 33 and above (tested android 13) will call this if webpage has a favicon. 
    /// Doesn't not happen on android 9
    /// </summary>
    public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
    {
        base.OnReceivedHttpError(view, request, errorResponse);
        // The base shows the error dialog when the failed request was the page URL itself.
        LoadingDialog?.Hide();
    }

    public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
    {
        // The base SSL handling runs only when the failing URL is the page's original URL.
        // Subresource SSL errors never reach the base handler.
        if (view != null && error != null && view.OriginalUrl == error.Url)
        {
            base.OnReceivedSslError(view, handler, error);
        }
    }

    private void ShowError()
    {
        LoadingDialog?.Hide();
        TooltipDialog.ShowOkDialog(Activity, null, StringResource.sorry_there_was_a_problem_, () => Activity.Finish());
    }
}
