/*
 * Uses the base web view client unchanged, passing through the activity, an optional loading
 * dialog and optional text to append.
 */
using Android.App;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using Android.Webkit;

namespace SelveTor.Droid.WebViewClients;

public class BetterMileWebViewClient : MosaicWebViewBaseClient
{
    public BetterMileWebViewClient(Activity activity, LoadingDialog loadingDialog = null, string textToAppend = null) :
        base(activity, loadingDialog, textToAppend)
    {
    }
}
