/*
 * Runs a camera barcode scanner screen and hands the scanned code back to the activity that
 * started it. OnCreate reads optional title, tooltip, footer and dismiss settings from the
 * launching intent, builds the toolbar and footer, then checks for camera hardware and permission.
 * Every permission path ends in LoadFragment, which adds the scanner fragment: directly, after the
 * runtime prompt in OnRequestPermissionsResult, or after returning from the app settings screen in
 * OnActivityResult. The fragment calls BarcodeResult, which keeps only the first scan and by
 * default closes the screen through OnBackClicked. OnBackClicked returns the code with Result.Ok,
 * or Result.Canceled when no non-blank code was stored.
 */
using System;
using Google.Android.Material.Snackbar;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Managers;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Fragments;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using IntentHelper = SelveTor.Droid.HelperGeneral.IntentHelper;
using Android.Content.PM;
using SelveTor.Droid.Listeners;
using Android.Media;
using Library.CameraScanner.Droid.Interface;
using Library.SelveTor.Portable.GtmModels;
using Library.SelveTor.Portable.Models;
using Library.SelveTor.Portable.Models.Ecommerce;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Manager;
using Library.SelveTor.Shared.Tealium.HITsAndGtm;
using ColorHelper = Library.SelveTor.Shared.Helper.ColorHelper;
using Library.SelveTor.Shared.CRM;
using Library.SelveTor.Portable.Tealium.HITsAndGtms;
using FontHelper = SelveTor.Droid.HelperUI.FontHelper;
using Library.SelveTor.Portable.Enums.HitsAndGtmAnalytics;
using Library.SelveTor.Portable.Managers.Click_And_Collect;
using FontSizeType = Library.SelveTor.Portable.Enums.FontSizeType;
using FontFaceType = Library.SelveTor.Portable.Enums.FontFaceType;
using Result = Android.App.Result;
namespace SelveTor.Droid.Activities
{
    [Activity]
    public class CameraBarcodeScannerActivity : BaseActivity, ICameraScannerResult
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// Extra key under which OnBackClicked puts the scanned code in the result intent.
        /// </summary>
        public const string BarcodeResultString = "BarcodeResultString";
        /// <summary>
        /// Tag under which the scanner fragment is added, so UseZXingLibrary and OnDestroy can find
        /// an existing instance instead of creating another.
        /// </summary>
        public const string ZxingFragTag = "ZxingFragTag";
        /// <summary>
        /// Optional extras the launcher may set; OnCreate reads each one and then clears it from
        /// the intent with IntentHelper.ClearKey.
        /// </summary>
        public const string KeyBarcodeScannerTitle = "key_barcode_scanner_title";
        public const string KeyBarcodeScannerTooltipTitle = "key_barcode_scanner_tooltip_title";
        public const string KeyBarcodeScannerTooltipMessage = "key_barcode_scanner_tooltip_message";
        public const string KeyBarcodeScannerFooterMessage = "key_barcode_Scanner_footer_message";
        public const string KeyBarcodeScannerTooltipLinkUrl = "key_barcode_scanner_tooltip_link_url";
        public const string KeyBarcodeScannerTooltipLinkText = "key_barcode_scanner_tooltip_link_text";
        public const string KeyDismissActivityAfterBarcodeScan = "key_dismiss_activity_after_barcode_scan";

        /// <summary>
        /// Separate request codes keep the runtime permission prompt (handled in
        /// OnRequestPermissionsResult) apart from the return from the settings screen (handled in
        /// OnActivityResult).
        /// </summary>
        private const int RequestCodeCameraPermission = 200;
        private const int RequestCodeCameraResult = 300;

        private CameraScannerZXingFragment cameraScannerZXingFragment;
        private LinearLayout ll_root;
        /// <summary>
        /// Latches after the first BarcodeResult call, so any later callbacks from the fragment are
        /// ignored.
        /// </summary>
        private bool receivedScan;
        /// <summary>
        /// Defaults to closing after the first scan; the launcher passes false in
        /// KeyDismissActivityAfterBarcodeScan to keep the screen open until the user backs out.
        /// </summary>
        private bool _dismissActivityAfterScan = true;
        /// <summary>
        /// Stays null until a non-blank code arrives, and OnBackClicked uses it to choose between
        /// Result.Ok and Result.Canceled.
        /// </summary>
        private string resultString;
        private string tooltipTitle, tooltipMessage, tooltipLinkText, tooltipLinkUrl;
        private string footerMessage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.popup_camera_scanner_and_keypad);

            var llFooter = FindViewById<LinearLayout>(Resource.Id.ll_footer);
            var llGuestFooter = FindViewById<LinearLayout>(Resource.Id.ll_guest_footer);
            var appLogo = FindViewById<ImageView>(Resource.Id.img_app_logo);
            appLogo.Visibility = ViewStates.Gone;

            // Anonymous users get the guest footer and others the normal footer; the layout holds
            // both, so the unused one is hidden.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                llFooter.Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, thisViewType);
            }
            else
            {
                llGuestFooter.Visibility = ViewStates.Gone;
                footer = new Footer(this, thisViewType);
            }

            var barcodeTitle = StringResource.scan_a_barcode;
            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerTitle))
            {
                barcodeTitle = Intent.GetStringExtra(KeyBarcodeScannerTitle);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerTitle);
            }

            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerTooltipTitle))
            {
                tooltipTitle = Intent.GetStringExtra(KeyBarcodeScannerTooltipTitle);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerTooltipTitle);
            }

            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerTooltipMessage))
            {
                tooltipMessage = Intent.GetStringExtra(KeyBarcodeScannerTooltipMessage);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerTooltipMessage);
            }

            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerTooltipLinkText))
            {
                tooltipLinkText = Intent.GetStringExtra(KeyBarcodeScannerTooltipLinkText);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerTooltipLinkText);
            }

            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerTooltipLinkUrl))
            {
                tooltipLinkUrl = Intent.GetStringExtra(KeyBarcodeScannerTooltipLinkUrl);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerTooltipLinkUrl);
            }

            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyDismissActivityAfterBarcodeScan))
            {
                _dismissActivityAfterScan = Intent.GetBooleanExtra(KeyDismissActivityAfterBarcodeScan, true);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyDismissActivityAfterBarcodeScan);
            }

            footerMessage = StringResource.hold_the_camera_about_;
            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyBarcodeScannerFooterMessage))
            {
                footerMessage = Intent.GetStringExtra(KeyBarcodeScannerFooterMessage);
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyBarcodeScannerFooterMessage);
            }

            // The tooltip button is added only when a title or a message is non-blank; for
            // example, a message with no title still gives a toolbar wired to ShowTooltip with a
            // two-line title.
            if (string.IsNullOrWhiteSpace(tooltipTitle) && string.IsNullOrWhiteSpace(tooltipMessage))
                new CustomToolbar(this, barcodeTitle);
            else
            {
                var toolbar = new CustomToolbar(this, barcodeTitle, null, ShowTooltip);
                toolbar.SetTitleMaxLines(2);
            }

            // Without camera hardware the OK button runs OnBackClicked, which returns Canceled
            // because nothing was scanned; the early return skips ll_root and all permission
            // handling.
            if (!PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.camera_hardware_is_missing, OnBackClicked);
                return;
            }

            ll_root = FindViewById<LinearLayout>(Resource.Id.ll_root);

            // The fragment loads at once only when VersionHelper.CheckSystemVersion(M) is false
            // and the permission is already granted. Otherwise, if Android asks for a rationale,
            // the explanation dialog comes first and its OK starts the request; in every other
            // case the request starts directly, and LoadFragment then runs from
            // OnRequestPermissionsResult.
            if (!VersionHelper.CheckSystemVersion(BuildVersionCodes.M) &&
                ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                LoadFragment();
            }
            else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
            {
                var rationale = string.Format(StringResource.blank_permission_is_needed_for_blank,
                    StringResource.camera, StringResource.barcode_scanning);
                TooltipDialog.ShowOkDialog(this, null, rationale, RequestCameraPermission);
            }
            else
            {
                RequestCameraPermission();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the first entry is checked because exactly one permission is requested; a null
            // or empty grantResults counts as a denial.
            if (requestCode == RequestCodeCameraPermission)
            {
                if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    LoadFragment();
                else
                {
                    // After a denial, OK opens the app settings screen and Cancel leaves through
                    // OnBackClicked with a Canceled result.
                    var dialog = new TooltipDialog(this, StringResource.permissions_denied, StringResource.please_enable_camera_permission);
                    dialog.AddPositiveButton(this, StringResource.ok, TakeMeToSettings);
                    dialog.AddNegativeButton(this, StringResource.cancel, OnBackClicked);
                    dialog.Show();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // On return from the settings screen the permission is checked again; if it is still
            // denied, an indefinite snackbar offers the settings screen once more, so the user can
            // repeat this until the camera is granted or they go back.
            if (requestCode == RequestCodeCameraResult)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
                    LoadFragment();
                else
                    Snackbar.Make(ll_root, StringResource.permissions_denied, Snackbar.LengthIndefinite)
                        .SetAction(StringResource.change_permission_settings, (c) => TakeMeToSettings()).Show();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The fragment is removed only when the activity is really finishing, not when it is
            // destroyed for recreation. Any exception from the lookup or the transaction goes to
            // SentryAnalyticsHelper and is not rethrown.
            if (IsFinishing)
            {
                try
                {
                    cameraScannerZXingFragment = (CameraScannerZXingFragment)SupportFragmentManager.FindFragmentByTag(ZxingFragTag);
                    if (cameraScannerZXingFragment != null)
                    {
                        SupportFragmentManager.BeginTransaction()
                            .Remove(cameraScannerZXingFragment)
                            .Commit();
                        cameraScannerZXingFragment = null;
                    }
                }
                catch (Exception e)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), e, StringHelper.GetMethodName());
                }
            }
        }

        private void UseZXingLibrary()
        {
            // Looking the fragment up by tag first means that a fragment already attached, for
            // example one the fragment manager restored, is reused and not added twice.
            cameraScannerZXingFragment = (CameraScannerZXingFragment)SupportFragmentManager.FindFragmentByTag(ZxingFragTag);

            if (cameraScannerZXingFragment == null)
            {
                cameraScannerZXingFragment = new CameraScannerZXingFragment();
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragment_zxing, cameraScannerZXingFragment, ZxingFragTag).Commit();
            }

            // The listener is set on both paths, so a fragment found by tag also reports its scans
            // to this activity instance.
            cameraScannerZXingFragment.iCameraScannerResult = this;
        }

        private void RequestCameraPermission()
        {
            ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.Camera }, RequestCodeCameraPermission);
        }

        private void TakeMeToSettings()
        {
            // Opens this package's details page in system settings; it is started for a result
            // with RequestCodeCameraResult so OnActivityResult can check the permission again on
            // return.
            var intent = new Intent();
            intent.SetAction(Settings.ActionApplicationDetailsSettings);
            intent.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
            TransitionHelper.StartActivityForResult(this, intent, RequestCodeCameraResult, thisViewType);
        }

        private void LoadFragment()
        {
            // The footer text is styled only once the camera is usable, and the scanner fragment
            // is attached right after it.
            FontHelper.SetStyle(this,
                FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_info),
                footerMessage, FontSizeType.Medium, FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF);
            UseZXingLibrary();
        }

        private void ShowTooltip()
        {
            // A link is added only when both the link URL and the link text are non-empty;
            // otherwise a plain OK dialog shows the title and message.
            if (string.IsNullOrEmpty(tooltipLinkUrl) || string.IsNullOrEmpty(tooltipLinkText))
                TooltipDialog.ShowOkDialog(this, tooltipTitle, tooltipMessage);
            else
                TooltipDialog.Show(this, tooltipTitle, tooltipMessage,
                    HyperlinkHelper.Create(tooltipMessage, tooltipLinkText, tooltipLinkUrl), null);
        }

        /// <summary>
        /// Called by the scanner fragment. The first call sets receivedScan even when the code is
        /// blank, so a blank first scan leaves resultString unset and a later close returns
        /// Canceled. The beep plays on the ring stream at volume 100. Closing is posted through
        /// RunOnUiThread, and when dismissal is off the code is held until the user backs out.
        /// </summary>
        public void BarcodeResult(string barcode)
        {
            if (!receivedScan)
            {
                receivedScan = true;
                new ToneGenerator(Android.Media.Stream.Ring, 100).StartTone(Tone.PropBeep);
                if (!string.IsNullOrWhiteSpace(barcode))
                    resultString = barcode;
                RunOnUiThread(() =>
                {
                    if (_dismissActivityAfterScan)
                    {
                        OnBackClicked();
                    }
                });
            }
        }

        public override void OnBackClicked()
        {
            // A stored code is returned with Result.Ok. Without one the result is Canceled and the
            // back press is tracked. Both paths finish through TransitionHelper.
            if (!string.IsNullOrWhiteSpace(resultString))
            {
                var resultIntent = new Intent();
                resultIntent.PutExtra(BarcodeResultString, resultString);
                SetResult(Result.Ok, resultIntent);
            }
            else
            {
                SetResult(Result.Canceled);
                TealiumHelper.TrackBackButton();
            }

            TransitionHelper.Finish(this);
        }
    }
}
