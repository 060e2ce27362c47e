using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The cookie policy, opened from the cookie consent dialog and from legal.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CookiesActivity : WebPageActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string PageTitle => StringResource.cookie_policy;

        protected override string PageUrl => UrlStringResource.cookie_policy;
    }
}
