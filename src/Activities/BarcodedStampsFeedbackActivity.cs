/*
 * Configures the shared web-view survey screen for barcoded stamps feedback. The base class is
 * given its URL and toolbar title, JavaScript turned on, and a web view client of its own built
 * with the inherited loading dialog. Analytics records the screen as the barcoded stamps feedback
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
    public class BarcodedStampsFeedbackActivity : WebViewSurveyBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.BarcodedStampsFeedback;
        #region Original

        protected override string SetWebViewUrl()
        {
            return UrlStringResource.barcoded_stamps_feedback;
        }

        protected override string ToolBarTitle => StringResource.barcoded_stamps_feedback;

        protected override bool JavascriptEnabled()
        {
            return true;
        }
        protected override WebViewClient SetWebViewClient()
        {
            return new BarcodedStampsFeedbackWebViewClient(this, loadingDialog);
        }

        #endregion
    }
}
