/*
 * Chrome client for the app's web views. A request to open a new window becomes a leave-the-app
 * confirmation that opens a link in the external browser. A page's camera request is granted only
 * when the app already holds the camera permission; otherwise the request is denied and the system
 * camera permission is requested. The activity passed in is used for these permission checks and
 * requests.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Webkit;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextView;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperGeneral;
using Android.OS;
using static Android.Provider.MediaStore;
using static Android.Content.PM.PackageManager;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android.Annotation;
using Android.Util;
using System;
using Android.Runtime;
using AndroidX.Activity;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Base
{
    public class WebChromeClientBase : WebChromeClient
    {
        private readonly Activity _activity;

        protected string ToolBarTitle { get; set; }

        public WebChromeClientBase(Activity activity)
        {
            _activity = activity;
        }

        public override bool OnCreateWindow(WebView view, bool dialog, bool userGesture, Message resultMsg)
        {
            // The hit-test extra is the link under the touch. A Google Maps directions link is
            // opened as it is, and any other link is replaced by the web view's current page URL.
            var url = view?.GetHitTestResult()?.Extra;
            var context = view?.Context;

            if (!string.IsNullOrWhiteSpace(url) && context != null)
            {
                if (url.Contains("https://www.google.com/maps/dir/", System.StringComparison.OrdinalIgnoreCase))
                {
                    ShowLeaveSelveTorAppPopup(context, url);
                }
                else
                {
                    ShowLeaveSelveTorAppPopup(context, view?.Url?.ToString());
                }
            }
            // Returning false means the web view creates no new window, so the confirmation popup
            // is the only result.
            return false;
        }

        public override void OnPermissionRequest(PermissionRequest request)
        {
            if (request == null)
            {
                return;
            }

            string[] resources = request.GetResources();
            if (resources == null)
            {
                return;
            }

            foreach (string resource in resources)
            {
                // Only video capture is handled. Other requested resources, such as audio, are
                // neither granted nor denied here.
                if (resource == PermissionRequest.ResourceVideoCapture)
                {
                    if (ContextCompat.CheckSelfPermission(_activity, Manifest.Permission.Camera) != global::Android.Content.PM.Permission.Granted)
                    {
                        request.Deny();
                        // The current request is denied at once, so the page must ask again after
                        // the user grants the permission. The request code lets the activity
                        // recognise the result.
                        ActivityCompat.RequestPermissions(_activity, new string[] { Manifest.Permission.Camera }, CameraPermissionRequestCode);
                    }
                    else
                    {
                        // Grants only video capture from the request.
                        request.Grant(new string[] { PermissionRequest.ResourceVideoCapture });
                    }
                }
            }
        }

        private void OpenLinkInExternalBrowser(Context context, string url)
        {
            // App-specific parameters are appended to the URL before the browser intent is built.
            url = LinkHelper.AppendUrlParameters(url);
            var intent = LinkHelper.GetBrowserIntent(url);

            context?.StartActivity(intent);
        }

        protected void ShowLeaveSelveTorAppPopup(Context context, string url)
        {
            var alertDialog = new TooltipDialog(context, StringResource.leave_the_selvetor_app, StringResource.this_link_takes_you_out_);
            alertDialog.AddPositiveButton(context, StringResource.continue_, () => { OpenLinkInExternalBrowser(context, url); });
            alertDialog.AddNegativeButton(context, StringResource.cancel, () => { });
            alertDialog.Show();
        }


        /// <summary>
        /// Request code 202 is passed with the camera permission request so the activity's result
        /// callback can identify it.
        /// </summary>
        public static readonly int CameraPermissionRequestCode = 202;

    }
}
