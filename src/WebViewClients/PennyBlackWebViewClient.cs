using System;
using Android.App;
using Android.Graphics;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.WebViewClients;

/// <summary>
/// Client of the stamp web journeys: the Sunday delivery upgrade of a barcoded stamp, or the shop.
/// The journey's own pages and the site's basket and payment stay in the app behind the loading
/// spinner; other links go through the shared rules.
/// </summary>
public class PennyBlackWebViewClient : MosaicWebViewBaseClient
{
    private readonly string journeyPath;

    public PennyBlackWebViewClient(Activity activity, LoadingDialog loadingDialog, PennyBlackWebViewClientType type) :
        base(activity, loadingDialog)
    {
        journeyPath = type == PennyBlackWebViewClientType.StampUpgrade ? "stamps/upgrade" : "stamps/shop";
    }

    public override void OnPageStarted(WebView view, string url, Bitmap favicon)
    {
        base.OnPageStarted(view, url, favicon);
        LoadingDialog?.Show();
    }

    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        string url = request?.Url?.ToString();
        if (url != null && (url.StartsWith(BaseUrl.Page(journeyPath), StringComparison.OrdinalIgnoreCase)
            || url.StartsWith(BaseUrl.Page("hybrid/"), StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }

        return base.ShouldOverrideUrlLoading(view, request);
    }
}
