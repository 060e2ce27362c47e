using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The terms and conditions a change of delivery is made under: the app's terms of use page.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsAndConditionsActivity : WebPageActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override string PageTitle => StringResource.terms_and_conditions;

        protected override string PageUrl => UrlStringResource.app_terms_of_use;
    }
}
