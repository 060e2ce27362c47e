using Android.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Activities;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// Asks whether the user enjoys the app: yes leads to a review (in-app after a completed
    /// journey, otherwise the store page), no to the feedback survey.
    /// </summary>
    public class EnjoyingOurAppDialog : TooltipDialog
    {
        public EnjoyingOurAppDialog(Activity activity, bool isOnStoryCompletion = false) : base(activity, StringResource.enjoying_our_app, StringResource.let_us_know_what_you_think, btnText: StringResource.yes)
        {
            AddPositiveButton(activity, StringResource.yes, () => AppReviewManager.Instance.LaunchGoogleAppReview(activity, isOnStoryCompletion));
            AddNegativeButton(activity, StringResource.no, () => TransitionHelper.StartActivity<AppFeedbackSurveyActivity>(activity, FooterViewType.None, TransitionAnimationType.None));
        }

        /// <summary>
        /// Showing the question starts the wait before it may be asked again.
        /// </summary>
        public override void Show()
        {
            base.Show();
            AppReviewManager.Instance.UpdateLastReviewedDate();
        }
    }
}
