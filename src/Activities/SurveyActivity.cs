using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The feedback survey of the account menu.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SurveyActivity : WebPageActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.More_LeaveFeedback;

        protected override string PageTitle => StringResource.feedback;

        protected override string PageUrl => UrlStringResource.app_feedback;
    }
}
