/*
 * Fills in the survey web page for its base activity: the survey URL, the toolbar title,
 * JavaScript switched on, and a DeliveryFeedbackWebViewClient. That client is handed the base's
 * loadingDialog.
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
    /// The "how was your delivery" survey, from a delivered item or a journey link.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class DeliveryFeedbackActivity : WebViewSurveyBaseActivity
    {
        /// <summary>
        /// Unlike most screens here, this one names a view to track when it renders.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.DeliveryFeedback;

        protected override string SetWebViewUrl() => UrlStringResource.delivery_feedback;

        protected override string ToolBarTitle => StringResource.how_was_your_delivery;

        protected override bool JavascriptEnabled() => true;

        /// <summary>
        /// The client shares the loadingDialog that the base class owns.
        /// </summary>
        protected override WebViewClient SetWebViewClient() => new DeliveryFeedbackWebViewClient(this, loadingDialog);
    }
}
