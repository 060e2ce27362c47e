using System;
using Android.App;
using Android.Graphics;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;

namespace SelveTor.Droid.WebViewClients;

/// <summary>
/// Client of the hybrid journeys (send an item, collections, basket): every step of the site's own
/// journey, payment included, stays in the app behind the loading spinner; labels (PDF), mail and
/// other sites go through the shared rules.
/// </summary>
public class SendItemWebViewClient : MosaicWebViewBaseClient
{
    public SendItemWebViewClient(Activity activity, LoadingDialog loadingDialog) :
        base(activity, loadingDialog)
    { }

    public override void OnPageStarted(WebView view, string url, Bitmap favicon)
    {
        base.OnPageStarted(view, url, favicon);
        LoadingDialog?.Show();
    }

    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        string url = request?.Url?.ToString();
        if (BaseUrl.IsOwnSite(url) && !url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return base.ShouldOverrideUrlLoading(view, request);
    }
}
