/*
 * Shows the app's terms of use through WebPageActivity, which supplies the close button, the
 * hidden footer and Back through the page's history. It loads the same address as
 * TermsAndConditionsActivity but under a different title.
 */
using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The app's terms of use.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsOfUseActivity : WebPageActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string PageTitle => StringResource.app_terms_of_use;

        protected override string PageUrl => UrlStringResource.app_terms_of_use;
    }
}
