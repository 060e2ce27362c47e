using Android.OS;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// A page of the app's own site (legal pages) shown over a journey under a title, with no footer,
    /// closed with the toolbar's close button; Back goes back in the page's history first.
    /// </summary>
    public abstract class WebPageActivity : WebViewBaseActivity
    {
        protected abstract string PageTitle { get; }

        protected abstract string PageUrl { get; }

        protected override string ToolBarTitle => PageTitle;

        protected override bool ShowCloseButton => true;

        protected override string SetWebViewUrl() => PageUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HideFooter();
        }

        public override void OnBackClicked()
        {
            if (WebViewCanGoBack())
            {
                WebViewGoBack();
            }
            else
            {
                TransitionHelper.Finish(this, TransitionAnimationType.SlideUpDown);
            }
        }
    }
}
