/*
 * A WebViewClient base that hides an optional loading dialog when a page finishes, and on a page
 * whose URL contains the about-app file name, calls the page's appendText script with the supplied
 * text. Errors lead to dialogs that close the activity: an HTTP error counts only for the URL
 * recorded in OnPageStarted, and an SSL error shows a dialog unless its URL contains a listed
 * host. ShouldOverrideUrlLoading hands email and PDF links to other apps, upgrades plain HTTP
 * links, lets listed pages and same-domain links load in place, and sends any other link through a
 * leave-app confirmation.
 */
using Android.App;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using System;
using System.Text.RegularExpressions;

namespace SelveTor.Droid.Base;

public class MosaicWebViewBaseClient : Android.Webkit.WebViewClient
{
    protected readonly Activity Activity;
    protected readonly LoadingDialog LoadingDialog;
    private string _initialUrl;
    private readonly string _textToAppend;

    public MosaicWebViewBaseClient(Activity activity, LoadingDialog loadingDialog = null, string textToAppend = null)
    {
        Activity = activity;
        LoadingDialog = loadingDialog;
        _textToAppend = textToAppend;
    }

    public override void OnPageFinished(Android.Webkit.WebView view, string url)
    {
        base.OnPageFinished(view, url);
        LoadingDialog?.Hide();

        if (url?.Contains(StringResource.about_app_file_name, StringComparison.OrdinalIgnoreCase) ?? false)
        {
            // Backslashes are escaped before single quotes so the text fits inside a single-quoted
            // JavaScript string; in the reverse order, the backslash added for a quote would be
            // doubled again. Example: a'b\ becomes a\'b\\. Null text becomes an empty string.
            var escapedText = (_textToAppend ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            view?.LoadUrl("javascript:appendText('" + escapedText + "')");
        }
    }

    public override void OnReceivedHttpError(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request, Android.Webkit.WebResourceResponse errorResponse)
    {
        base.OnReceivedHttpError(view, request, errorResponse);

        // The dialog appears only when the failed request was the page URL itself.
        if (request != null && _initialUrl == request.Url?.ToString())
        {
            ShowErrorAsync();
        }
    }

    public override void OnReceivedSslError(Android.Webkit.WebView view, Android.Webkit.SslErrorHandler handler, Android.Net.Http.SslError error)
    {
        // The base implementation cancels the load. Every path below, including the early returns
        // for listed hosts, therefore leaves the failing request cancelled; the early returns only
        // suppress the dialog.
        base.OnReceivedSslError(view, handler, error);

        if (Activity == null || error == null)
            return;

        if (error.Url?.Contains("tags.tiqcdn.com", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("s.go-mpulse.net", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("static.addtoany.com", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("metrics.selvetor.example", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("rnengage.com", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("events.launchdarkly.com", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("js-agent.newrelic.com", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        if (error.Url?.Contains("help.selvetor.example", StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return;
        }

        // we must inform the user that this webview contains an error
        var tooltipDialog = new TooltipDialog(Activity, StringResource.certificate_error, StringResource.there_was_a_problem_completing_your_request_);
        tooltipDialog.AddPositiveButton(Activity, StringResource.ok, delegate
        {
            Activity.Finish();
        });
        tooltipDialog.Show();
    }

    protected void ShowErrorAsync()
    {
        LoadingDialog?.Hide();
        // Hides the loading dialog first so it does not remain showing alongside the error dialog;
        // pressing OK finishes the activity.
        TooltipDialog.ShowOkDialog(Activity, null, StringResource.sorry_there_was_a_problem_, Activity.Finish);
    }

    /// <summary>
    /// Return values follow WebViewClient: true means the app handled the link and the WebView does
    /// not load it, and false lets the WebView load it. The checks run in order and the first match
    /// wins.
    /// </summary>
    public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, Android.Webkit.IWebResourceRequest request)
    {
        if (request?.Url == null)
            return false;

        if (request.Url.ToString().StartsWith("mailto", StringComparison.OrdinalIgnoreCase))
        {
            var emailIntent = new Android.Content.Intent(Android.Content.Intent.ActionSendto);
            emailIntent.SetData(Android.Net.Uri.Parse(request.Url.ToString()));
            TransitionHelper.StartActivity(Activity, Android.Content.Intent.CreateChooser(emailIntent, "Send Email Via"));

            return true;
        }

        if (request.Url.ToString().EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            var pdfIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, request.Url);
            TransitionHelper.StartActivity(Activity, pdfIntent);
            return true;
        }

        if (request.Url.ToString().StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            // Instead of loading plain HTTP in place, the whole URL string is lowercased and every
            // http: becomes https: before LinkHelper opens it. For example, an http link with a
            // mixed-case path opens over https with an all-lowercase path.
            LinkHelper.OpenUrl(Activity, request.Url.ToString().ToLower().Replace("http:", "https:"));
            return true;
        }

        if (request.Url.ToString().Contains("feedback.inmoment.eu", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (request.Url.ToString().Contains("app-feedback-confirmation-page", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (request.Url.ToString().Contains("parentgroup.example/en/site/accessibility/", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Don't open Tealium tracking
        if (request.Url.ToString().StartsWith("tealium://", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Allow the webview to open the url if it is the same domain
        if (view != null && view.OriginalUrl != null)
        {
            // Get the WebView URL
            var originalUrl = view.OriginalUrl;

            // Check if domain matches
            if (request?.Url != null && IsDomainMatch(originalUrl, request.Url.ToString()))
            {
                // Allow the new URL to be loaded
                return false;
            }
        }

        OpenLinkInExternalBrowser(request.Url.ToString());

        return true;
    }

    public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
    {
        // Recorded for OnReceivedHttpError, which shows the error dialog only when the failing
        // request's URL string equals this value exactly.
        _initialUrl = url;
        base.OnPageStarted(view, url, favicon);
    }

    protected void OpenLinkInExternalBrowser(string url)
    {
        var tooltipDialog = new TooltipDialog(Activity, StringResource.leave_the_selvetor_app, StringResource.this_link_takes_you_out_);
        tooltipDialog.AddPositiveButton(Activity, StringResource.continue_, () =>
        {
            // The URL parameters from LinkHelper are added only when the user picks continue;
            // cancel just closes the dialog.
            url = LinkHelper.AppendUrlParameters(url);
            var intent = LinkHelper.GetBrowserIntent(url);
            Activity.StartActivity(intent);
        });

        tooltipDialog.AddNegativeButton(Activity, StringResource.cancel, () =>
        {
            // do nothing;
        });

        tooltipDialog.Show();
    }

    /// <summary>
    /// Returns false when the original URL yields no domain; otherwise the comparison ignores case.
    /// </summary>
    protected bool IsDomainMatch(string url, string redirectUrl)
    {
        string originalDomain = GetDomain(url);
        string redirectedDomain = GetDomain(redirectUrl);

        if (originalDomain == null)
        {
            return false;
        }

        return originalDomain.Equals(redirectedDomain, StringComparison.OrdinalIgnoreCase);
    }

    private string GetDomain(string url)
    {
        var pattern = @"(?:https?:\/\/)?(?:www\.)?([^\/:]+)";
        var match = Regex.Match(url, pattern);

        if (match.Success)
        {
            // Extract the domain by only using group 1
            var domain = match.Groups[1].Value;
            return domain;
        }

        return null;
    }
}
