/*
 * Gives the WebPageActivity base the privacy policy's title and URL. No view is tracked on render.
 */
using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The app's privacy policy.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class PrivacyNoticeActivity : WebPageActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string PageTitle => StringResource.app_privacy_policy;

        protected override string PageUrl => UrlStringResource.app_privacy_policy;
    }
}
