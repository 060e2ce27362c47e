using Android.App;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The feedback survey of the account menu and of journey links: the app feedback survey under
    /// the menu's title.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SurveyActivity : AppFeedbackSurveyActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.More_LeaveFeedback;

        protected override string ToolBarTitle => StringResource.feedback;
    }
}
