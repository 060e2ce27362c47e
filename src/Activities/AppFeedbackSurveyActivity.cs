/*
 * Configures the shared web-view survey screen for app feedback. The base class is given the
 * feedback URL, the toolbar title, JavaScript turned on, and a feedback-specific web view client
 * built with the inherited loading dialog. Analytics records the screen as the tracking survey
 * view.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class AppFeedbackSurveyActivity : WebViewSurveyBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.TrackingSurvey;
        #region Original

        protected override string SetWebViewUrl()
        {
            return UrlStringResource.app_feedback;
        }

        protected override string ToolBarTitle => StringResource.app_feedback;

        protected override bool JavascriptEnabled()
        {
            return true;
        }

        protected override WebViewClient SetWebViewClient()
        {
            return new AppFeedbackSurveyWebViewClient(this, loadingDialog);
        }

        #endregion
    }
}
