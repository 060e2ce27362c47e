/*
 * Shows the accessibility page in a web view, in a portrait screen with a toolbar and, for
 * signed-in users, a footer. OnCreate sets the layout, then either builds the footer or hides its
 * container, and then calls SetUpWebView. When online, SetUpWebView loads the page with URL
 * parameters appended. When offline, it opens a dialog that offers a retry or a cancel. Back
 * presses step through the web view's history before the activity closes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using SelveTor.Droid.Base;
using static Android.Views.View;
using Autofac;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.WebViewClients;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Locks the screen to portrait and keeps the soft keyboard hidden at start; when the keyboard
    /// opens, the window pans rather than resizing.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan)]
    class AccessibilityActivity : WebViewBaseActivity
    {
        #region Variables
        /// <summary>
        /// Holds the last error dialog shown, so ErrorMessage does not open a second one while this
        /// one is still on screen.
        /// </summary>
        TooltipDialog currentErrorDialog;
        #endregion

        #region Base Overrides
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Accessibility;
        #endregion

        #region Activity Lifecycle
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.accessibility);

            var toolbar = new CustomToolbar(this, StringResource.accessibility);

            // Signed-in users get a Footer stored in the inherited field. For anonymous users the
            // footer container is hidden instead, if the layout has one, and the field is left
            // unset.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                var frameLayoutFooter = FindViewById<Android.Widget.FrameLayout>(Resource.Id.frame_layout_footer);
                if (frameLayoutFooter != null)
                    frameLayoutFooter.Visibility = Android.Views.ViewStates.Gone; // hide footer if it's anonymous
                
            }
            else
            {
                footer = new SelveTor.Droid.Base.Footer(this, thisViewType);
            }

            SetUpWebView();
        }
        #endregion

        #region Private
        void SetUpWebView()
        {
            webView = FindViewById<Android.Webkit.WebView>(Resource.Id.web_view);
            if (webView != null)
            {
                // The client is attached before any load, so it gets the first page load along
                // with the inherited loading dialog.
                webView.SetWebViewClient(new AccessibilityWebViewClient(this, loadingDialog));
                if (NetworkHelper.IsOnline(this))
                {
                    webView.Settings.JavaScriptEnabled = true;
                    var completeUrl = LinkHelper.AppendUrlParameters(UrlStringResource.acessibility);
                    webView.LoadUrl(completeUrl);
                }
                else
                {
                    ErrorMessage();
                }
            }
        }

        /// <summary>
        /// Gives the base class the bare resource URL, without the parameters that SetUpWebView
        /// appends.
        /// </summary>
        protected override string SetWebViewUrl()
        {
            return UrlStringResource.acessibility;
        }

        void ErrorMessage()
        {
            if (currentErrorDialog == null || !currentErrorDialog.IsShowing)
            {
                var dialog = new TooltipDialog(
                    this,
                    StringResource.oops,
                    StringResource.something_went_wrong_please_check_);

                // Try again reruns SetUpWebView, which checks connectivity again and can reopen
                // this dialog. Cancel goes through OnBackClicked.
                dialog.AddPositiveButton(this, StringResource.try_again, SetUpWebView);
                dialog.AddNegativeButton(this, StringResource.cancel, OnBackClicked);
                dialog.Show();

                currentErrorDialog = dialog;
            }
        }
        #endregion

        #region Base Override
        /// <summary>
        /// Back steps through the web view's page history first. The activity closes only when
        /// there is no earlier page.
        /// </summary>
        public override void OnBackClicked()
        {
            if(webView != null && webView.CanGoBack())
            {
                webView.GoBack();
                return;
            }
            Finish();
        }
        #endregion
    }
}
