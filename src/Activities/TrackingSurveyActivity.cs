/*
 * Shows the tracking survey page with JavaScript on. WebViewSurveyBaseActivity turns on DOM
 * storage and steps Back through the questions until a URL containing "confirmation" is reached.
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
    /// <summary>
    /// The survey about tracking items in the app, from a journey link.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class TrackingSurveyActivity : WebViewSurveyBaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.TrackingSurvey;

        protected override string SetWebViewUrl() => UrlStringResource.tracking_survey;

        protected override string ToolBarTitle => StringResource.feedback;

        /// <summary>
        /// This overrides the method hook rather than the JavaScriptEnabled property, and the base
        /// OnCreate reads the method.
        /// </summary>
        protected override bool JavascriptEnabled() => true;

        /// <summary>
        /// WebViewBaseActivity's OnCreate calls this after base.OnCreate, and it reuses the same
        /// loadingDialog that LoadPage shows.
        /// </summary>
        protected override WebViewClient SetWebViewClient() => new AppFeedbackSurveyWebViewClient(this, loadingDialog);
    }
}
