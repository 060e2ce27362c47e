using Android.App;
using Android.OS;
using Android.Webkit;
using Library.SelveTor.Portable.Network.ApiUrls;
using SelveTor.Droid.Base;

namespace SelveTor.Droid.WebChromeClients
{
    /// <summary>
    /// The collection journey opens some links in a new window: the site's own pages open in the
    /// same web view, any other link asks before leaving the app with that link's address.
    /// </summary>
    public class ConsumerCollectionsWebChromeClient : WebChromeClientBase
    {
        public ConsumerCollectionsWebChromeClient(Activity activity) : base(activity)
        {
        }

        public override bool OnCreateWindow(WebView view, bool dialog, bool userGesture, Message resultMsg)
        {
            string url = view?.GetHitTestResult()?.Extra;
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            if (BaseUrl.IsOwnSite(url))
            {
                view.LoadUrl(url);
            }
            else
            {
                ShowLeaveSelveTorAppPopup(view.Context, url);
            }

            return false;
        }
    }
}
