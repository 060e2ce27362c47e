using Android.App;
using Android.Content.PM;
using Android.Views;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Activities;

namespace SelveTor.Droid.JourneySendAnItem
{
    /// <summary>
    /// The returns page, from the send hub: find the retailer and follow its way of returning an
    /// item. Back steps back through the pages and closes on the first.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class ReturnAnItemActivity : WebViewBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string SetWebViewUrl() => UrlStringResource.return_an_item;

        protected override string ToolBarTitle => StringResource.return_an_item;

        protected override bool JavaScriptEnabled => true;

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
