using System;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// A survey page: its questions keep answers in the page's storage, Back steps back through
    /// the questions, and once the survey is sent (its confirmation page) Back closes the screen.
    /// </summary>
    public abstract class WebViewSurveyBaseActivity : WebViewBaseActivity
    {
        protected override void SetWebViewSettings()
        {
            webView.Settings.DomStorageEnabled = true;
        }

        public override void OnBackClicked()
        {
            string url = GetWebViewUrl();
            if (WebViewCanGoBack() && !string.IsNullOrWhiteSpace(url) && !url.Contains("confirmation", StringComparison.OrdinalIgnoreCase))
            {
                WebViewGoBack();
                return;
            }

            Finish();
        }
    }
}
