/*
 * Runs a camera screen that reads one barcoded stamp, checks it with a validation service and
 * opens a result screen. OnCreate builds the views and a stopped inactivity timer. It then either
 * shows an intro dialog, whose dismissal leads to the camera permission request, or attaches the
 * scanner fragment straight away. The fragment reports codes to BarcodeResult, which lets only one
 * scan through via receivedScan, stops scanning, enforces the guest quota, cleans and
 * format-checks the code, and sends it through _connectionManager. The manager calls back Success,
 * FailedNetwork or UnauthorisedRequest, which either navigate or show dialogs that clear
 * receivedScan and resume scanning.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Library.CameraScanner.Droid.Interface;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using Microsoft.Maui.ApplicationModel;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.Fragments;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Google.Android.Material.Snackbar;
using Portable = Library.SelveTor.Portable;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Acts as the scanner fragment's result target and as the callback for both stamp validation
    /// and anonymous token refresh, because _connectionManager is built with this instance and
    /// reports back through these interfaces.
    /// </summary>
    [Activity]
    public class CounterfeitStampScannerActivity : BaseActivity, ICameraScannerResult, INetworkAndHttpClient<StampValidateResponseApiModel>, INetworkAndHttpClient<AnonLoginResultModel>
    {
        /// <summary>
        /// The same tag adds the fragment and finds it again, so an existing instance is reused
        /// when the screen is rebuilt and can be removed when the activity finishes.
        /// </summary>
        public const string ZxingFragTag = "ZxingFragTag";
        /// <summary>
        /// The two request codes tell a reply from the runtime permission prompt apart from a
        /// return from the system settings screen.
        /// </summary>
        private const int RequestCodeCameraPermission = 200;
        private const int RequestCodeCameraResult = 300;
        /// <summary>
        /// Milliseconds the scanner may run without a read before the "can't find your stamp" panel
        /// appears; the timer is armed as one-shot.
        /// </summary>
        private const int INACTIVITY_TIMEOUT = 6000; // 6 seconds

        /// <summary>
        /// Stays null until LoadFragment runs, so EnableCameraScanning and DisableCameraScanning
        /// reach it only through null-conditional calls.
        /// </summary>
        private CameraScannerZXingFragment cameraScannerZXingFragment;
        private LinearLayout ll_root;
        /// <summary>
        /// Set when a barcode is accepted, so later reads are ignored until Success or a dialog
        /// button clears it.
        /// </summary>
        private bool receivedScan;
        /// <summary>
        /// Kept here because the footer text is styled in LoadFragment rather than in OnCreate.
        /// </summary>
        private string footerMessage;
        private StampValidateConnectionManager _connectionManager;
        private LinearLayout _linearLayoutInactiveMessage;
        private TextviewPrimary _tvOnlyOneStamp;
        private TextView _tvFooterMessage;
        /// <summary>
        /// Created disarmed; Change arms it, restarts it or stops it without making a new timer.
        /// </summary>
        private Timer _inactivityTimer;
        /// <summary>
        /// Holds the last cleaned barcode so the network error dialog's Try again button can resend
        /// it.
        /// </summary>
        private string _scannedBarcode;

        /// <summary>
        /// Returns null; OnCreate tracks the view itself so that it can pick the anonymous or
        /// signed-in view type.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_counterfeit_stamp_scanner);

            // Passing this makes the activity the receiver of every network callback below.
            _connectionManager = new(this);
            var title = StringResource.stamp_scanner;
            var anonFooter = FindViewById<LinearLayout>(Resource.Id.guest_footer);
            var footer = FindViewById<LinearLayout>(Resource.Id.footer);

            // Guests get the guest footer and signed-in users get the normal footer; each branch
            // hides the other layout.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                TealiumHelper.TrackView(Application, TealiumViewType.AnonCounterfeitStampChecker);
                footer.Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, thisViewType);
            }
            else
            {
                TealiumHelper.TrackView(Application, TealiumViewType.CounterfeitStampChecker);
                anonFooter.Visibility = ViewStates.Gone;
                this.footer = new Base.Footer(this, thisViewType);
            }


            _linearLayoutInactiveMessage = FindViewById<LinearLayout>(Resource.Id.relative_layout_inactive);
            _tvFooterMessage = FindViewById<TextviewPrimary>(Resource.Id.tv_footer_message_inactive_alert);
            // Stored now and applied to _tvFooterMessage when the scanner loads.
            footerMessage = StringResource.hold_your_device_around_15cm_ + ".";
            var tvInactiveOne = FindViewById<TextviewPrimary>(Resource.Id.tv_title_inactive_one);
            FontHelper.SetStyle(this, tvInactiveOne, StringResource.we_cant_seem_to_find_your_barcoded_stamp, Portable.Enums.FontSizeType.NORMAL_16, FontFaceType.REGULAR, ColorHelper.WhiteHexFFFFFF);
            var tvInactiveTwo = FindViewById<TextviewPrimary>(Resource.Id.tv_title_inactive_two);
            FontHelper.SetStyle(this, tvInactiveTwo, StringResource.hold_your_device_around_15cm_ + ".", Portable.Enums.FontSizeType.NORMAL_16, FontFaceType.REGULAR, ColorHelper.WhiteHexFFFFFF);
            _tvOnlyOneStamp = FindViewById<TextviewPrimary>(Resource.Id.tv_only_one_stamp_please);
            _tvOnlyOneStamp.Visibility = ViewStates.Visible;
            FontHelper.SetStyle(this, _tvOnlyOneStamp, StringResource.please_make_sure_only_one_stamp_barcode_is_visible_ + ".", Portable.Enums.FontSizeType.SMALLER_14, FontFaceType.REGULAR, ColorHelper.WhiteHexFFFFFF);
            // The toolbar's right button opens the help dialog; it is then given the help icon and
            // an accessibility label.
            var toolbar = new CustomToolbar(this, title, null, ShowCounterfeitHelpDialog, false, null, false, false, false, false, false);
            toolbar.iv_right.SetImageResource(Resource.Drawable.ic_help);
            toolbar.iv_right.ContentDescription = AccessibilityResource.help;
            // Timeout.Infinite for both due time and period creates the timer without starting it;
            // ResetInactivityTimer arms it later.
            _inactivityTimer = new Timer(OnInactivityTimeout, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // Without camera hardware, the OK button leaves the screen, and the return skips the
            // root lookup and the scanner setup.
            if (!PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                TooltipDialog.ShowOkDialog(this, "", StringResource.camera_hardware_is_missing, OnBackClicked);
                return;
            }

            // ll_root is needed later as the Snackbar anchor in OnActivityResult.
            ll_root = FindViewById<LinearLayout>(Resource.Id.ll_root);
            // On the first visit the intro dialog comes first, and closing it runs
            // DialogDismissed. After that, the fragment loads directly.
            if (!PreferencesHelper.GetHasUserSeenCounterfeitStampsDialog(this))
            {
                ShowCounterfeitDialog();
            }
            else
            {
                LoadFragment();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only the camera request is handled, and only the first result is read because just
            // one permission is ever asked for.
            if (requestCode == RequestCodeCameraPermission)
            {
                if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    LoadFragment();
                }
                else
                {
                    // On denial the user can open app settings, which returns through
                    // OnActivityResult, or cancel and leave the screen.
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

            // On return from the settings screen the permission is checked again; resultCode is
            // not used for this.
            if (requestCode == RequestCodeCameraResult)
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Permission.Granted)
                {
                    LoadFragment();
                }
                else
                {
                    // An indefinite Snackbar stays until its action is pressed, and the action
                    // reopens app settings.
                    Snackbar.Make(ll_root, StringResource.permissions_denied, Snackbar.LengthIndefinite)
                        .SetAction(StringResource.change_permission_settings, _ =>
                        {
                            TakeMeToSettings();
                        })
                        .Show();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Cleanup runs only when the activity is really finishing. The timer is stopped and
            // disposed, and the fragment is removed, with any transaction error reported to Sentry
            // rather than thrown.
            if (IsFinishing)
            {
                StopInactivityTimer();
                if (_inactivityTimer != null)
                {
                    _inactivityTimer.Dispose();
                    _inactivityTimer = null;
                }
                try
                {
                    cameraScannerZXingFragment = (CameraScannerZXingFragment)SupportFragmentManager.FindFragmentByTag(ZxingFragTag);
                    if (cameraScannerZXingFragment != null)
                    {
                        SupportFragmentManager.BeginTransaction().Remove(cameraScannerZXingFragment).Commit();
                        cameraScannerZXingFragment = null;
                    }
                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(OnDestroy));
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Resuming restarts scanning and the inactivity countdown; OnPause undoes both.
            EnableCameraScanning();
        }

        protected override void OnPause()
        {
            base.OnPause();
            DisableCameraScanning();
        }

        /// <summary>
        /// Restores the hint texts, hides the inactivity panel and arms a single 6000 ms countdown.
        /// Every call restarts that countdown from zero.
        /// </summary>
        private void ResetInactivityTimer()
        {
            _tvFooterMessage.Visibility = ViewStates.Visible;
            _tvOnlyOneStamp.Visibility = ViewStates.Visible;
            _linearLayoutInactiveMessage.Visibility = ViewStates.Gone;
            _inactivityTimer?.Change(INACTIVITY_TIMEOUT, Timeout.Infinite);
        }

        private void StopInactivityTimer()
        {
            // Disarms without disposing, so the timer can be armed again by ResetInactivityTimer.
            _inactivityTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Timer callbacks run off the UI thread, so the view changes go through RunOnUiThread. The
        /// timer is not re-armed here, so the panel stays until scanning is enabled again.
        /// </summary>
        private void OnInactivityTimeout(object state)
        {
            RunOnUiThread(() =>
            {
                TealiumHelper.TrackView(Application, TealiumViewType.CounterfeitStampCheckerBarcodeNotFound, TealiumViewType.GetPageErrorMessage("Barcode Not Found", "Barcode Error"));
                _tvFooterMessage.Visibility = ViewStates.Gone;
                _tvOnlyOneStamp.Visibility = ViewStates.Gone;
                _linearLayoutInactiveMessage.Visibility = ViewStates.Visible;
            });
        }

        private void UseZXingLibrary()
        {
            // Looks up an existing fragment by tag first so that a rebuilt activity does not add a
            // second scanner into fl_camera_preview.
            cameraScannerZXingFragment = (CameraScannerZXingFragment)SupportFragmentManager.FindFragmentByTag(ZxingFragTag);
            if (cameraScannerZXingFragment == null)
            {
                cameraScannerZXingFragment = new CameraScannerZXingFragment();
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fl_camera_preview, cameraScannerZXingFragment, ZxingFragTag).Commit();
            }
            // Assigned in both cases so the results reach this activity instance, including a
            // reused fragment.
            cameraScannerZXingFragment.iCameraScannerResult = this;
        }

        private void RequestCameraPermission()
        {
            // The answer arrives in OnRequestPermissionsResult with code 200.
            string[] PERMISSIONS = new[] { Android.Manifest.Permission.Camera };
            ActivityCompat.RequestPermissions(this, PERMISSIONS, RequestCodeCameraPermission);
        }

        private void TakeMeToSettings()
        {
            // Opens this package's system app-details page. It is started for a result so that
            // OnActivityResult can check the permission again on return.
            var intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
            var uri = Android.Net.Uri.FromParts("package", PackageName, null);
            intent.SetData(uri);
            TransitionHelper.StartActivityForResult(this, intent, RequestCodeCameraResult, thisViewType, TransitionAnimationType.None);
        }

        private void LoadFragment()
        {
            // Styles the footer text, then attaches or reuses the scanner fragment.
            FontHelper.SetStyle(this, _tvFooterMessage, footerMessage, Portable.Enums.FontSizeType.SMALLER_14, FontFaceType.REGULAR, ColorHelper.WhiteHexFFFFFF);
            UseZXingLibrary();
        }

        private void ShowCounterfeitDialog()
        {
            // The first-run dialog and the help dialog share DialogDismissed, so closing either
            // one goes through the permission check.
            var dialog = new CounterfeitStampScannerDialog(this, DialogDismissed, false);
            dialog.Show();
        }

        private void ShowCounterfeitHelpDialog()
        {
            // The tooltip event is tracked under the guest or the signed-in view type.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonCounterfeitStampChecker.TooltipEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.CounterfeitStampChecker.TooltipEvent);
            }

            var dialog = new CounterfeitStampScannerDialog(this, DialogDismissed, true);
            dialog.Show();
        }

        private void DialogDismissed()
        {
            // Takes the permission path when VersionHelper.CheckSystemVersion(M) returns true or
            // the camera is not granted. The fragment loads directly only when both are false.
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.M) || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                // When Android asks for a rationale, an explanation dialog is shown first, and its
                // OK button makes the actual request.
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                {
                    var message = string.Format(StringResource.blank_permission_is_needed_for_blank, StringResource.camera, StringResource.barcode_scanning);
                    TooltipDialog.ShowOkDialog(this, null, message, RequestCameraPermission);
                }
                else
                {
                    RequestCameraPermission();
                }
            }
            else
            {
                LoadFragment();
            }
        }

        private void DisableCameraScanning()
        {
            // The timer stops first so the inactivity panel cannot appear while nothing is
            // scanning.
            StopInactivityTimer();
            cameraScannerZXingFragment?.StopScanning();
        }

        private void EnableCameraScanning()
        {
            // Before the fragment exists only the timer restarts; StartScanning is skipped by the
            // null-conditional call.
            cameraScannerZXingFragment?.StartScanning();
            ResetInactivityTimer();
        }

        // Barcode result from scanner
        public async void BarcodeResult(string barcode)
        {
            // The flag is set before the await, so reads that arrive during validation are
            // dropped. Scanning and the timer stop at once.
            if (!receivedScan)
            {
                DisableCameraScanning();
                receivedScan = true;
                // A beep on the ring stream at volume 100 confirms the read.
                ToneGenerator toneGen1 = new ToneGenerator(Android.Media.Stream.Ring, 100);
                _ = toneGen1.StartTone(Tone.PropBeep);

                // The guest quota is checked before any request. At zero or below, the quota
                // dialog shows and receivedScan stays true until its Cancel button resets it.
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    var anonCounter = new SqlAnonStampValidateCounter();
                    if (anonCounter.GetRemainingUsages() <= 0)
                    {
                        ShowQuotaLimitReachedDialog();
                        return;
                    }
                }

                // The cleaned value feeds the format check, the request and later retries; for
                // example "AB12\t\n" becomes "AB12".
                _scannedBarcode = barcode = CleanBarcode(barcode);
                // A badly formatted code never reaches the network and goes straight to the
                // invalid-stamp dialog.
                if (BarcodeHelper.IsStampFormatValid(barcode))
                {
                    // protectedJourney is true only for guests while the edge-server setting is
                    // enabled.
                    await _connectionManager.StartRequestStampValidate(barcode, protectedJourney: LoginTokenHelper.IsAnonymousUser && CyberSecurityEdgeServerSetting.IsEnabled);
                }
                else
                {
                    ShowInvalidStampDialog();
                }
            }
        }

        public override void OnBackClicked()
        {
            TransitionHelper.Finish(this);
        }

        /// <summary>
        /// Posts to the main thread because network callbacks also call it. Try again clears
        /// receivedScan and restarts the scanner and the timer.
        /// </summary>
        private void ShowInvalidStampDialog()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                TealiumHelper.TrackView(Application, TealiumViewType.CounterfeitStampCheckerBarcodeScanErrorDialog, TealiumViewType.GetPageErrorMessage(StringResource.sorry_weve_not_been_able_to_read_your_ ?? "", "Network/System Validation Error"));
                var dialog = new TooltipDialog(this, StringResource.sorry_weve_not_been_able_to_read_your_, StringResource.please_make_sure_the_stamp_barcode_is_fully_visible, descriptionHasImage: true);
                dialog.AddPositiveButton(this, StringResource.try_again, () =>
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.CounterfeitStampCheckerBarcodeScanErrorDialog.TryAgainEvent);
                    dialog.Dismiss();
                    receivedScan = false;
                    EnableCameraScanning();
                });
                dialog.Show();
                HideLoadingDialog();
            });
            HideLoadingDialog();
        }

        /// <summary>
        /// Login/Register signs out through LogUserOut; Cancel resumes scanning with receivedScan
        /// cleared.
        /// </summary>
        private void ShowQuotaLimitReachedDialog()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                TealiumHelper.TrackView(Application, TealiumViewType.AnonCounterfeitStampsQuotaReached);
                var dialog = new TooltipDialog(this, StringResource.daily_quota_reached, StringResource.youve_scanned_the_maximum_number_of_stamps_as_a_guest_, descriptionHasImage: true);
                dialog.AddPositiveButton(this, StringResource.log_in + "/" + StringResource.register, () =>
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.AnonCounterfeitStampsQuotaReached.LoginRegisterEvent);
                    dialog.Dismiss();
                    LogUserOut(this);
                });
                dialog.AddNegativeButton(this, StringResource.cancel, () =>
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.AnonCounterfeitStampsQuotaReached.CancelEvent);
                    dialog.Dismiss();
                    receivedScan = false;
                    EnableCameraScanning();
                });
                dialog.Show();
                HideLoadingDialog();
            });
            HideLoadingDialog();
        }

        /// <summary>
        /// Any character outside space to tilde is removed, including tabs, line breaks and every
        /// non-ASCII character, and the other characters keep their order.
        /// </summary>
        private string CleanBarcode(string rawBarcode)
        {
            // Keeps only printable ASCII characters (range 0x20 to 0x7E)
            return Regex.Replace(rawBarcode, @"[^\x20-\x7E]", string.Empty);
        }



        #region INetworkAndHttpClient
        /// <summary>
        /// The code is taken from the first Information entry or is empty, and
        /// StampVerifyInformation supplies the Result sent as a string extra. The guest counter
        /// drops only after a successful reply, and clearing receivedScan lets scanning resume when
        /// the user returns.
        /// </summary>
        public void Success(StampValidateResponseApiModel model)
        {
            var verifyInformation = new StampVerifyInformation { Code = model?.Information?.FirstOrDefault()?.Code ?? string.Empty };
            if (LoginTokenHelper.IsAnonymousUser)
            {
                var anonCounter = new SqlAnonStampValidateCounter();
                anonCounter.DecreaseUsageCounter();
            }
            var intent = new Intent(this, typeof(CounterfeitStampScannerResultActivity));
            intent.PutExtra("counterfeit_stamp_scanner_result", verifyInformation.Result.ToString());
            intent.PutExtra("counterfeit_stamp_scanner_date", DateHelper.LongDateDayNameFirstWithoutDaySuffix(model.RequestDateTimeParsed));
            TransitionHelper.StartActivity(this, intent, thisViewType);
            receivedScan = false;
        }

        /// <summary>
        /// The refresh result goes to the manager only for the AnonUser token type.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            if (model.anonTokenType == AnonTokenType.AnonUser)
                _connectionManager.RefreshToken_Success(model);
        }

        /// <summary>
        /// For AnonUser, the manager is told the refresh failed. An E0007 code (any case) shows the
        /// guest-limit prompt with an empty callback, and any other error shows the invalid-stamp
        /// dialog.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            if (model.anonTokenType == AnonTokenType.AnonUser)
            {
                _connectionManager.RefreshToken_Failed();
                if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
                    ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { });
                else
                    ShowInvalidStampDialog();
            }
        }

        /// <summary>
        /// A failed validation still uses a guest attempt, unless the message equals the offline
        /// string, which is read here as no connection. E0V2 means unreadable, E0V3 and E0V4 go to
        /// the result screen with the raw request time, and anything else gets a retry dialog.
        /// </summary>
        void INetworkAndHttpClient<StampValidateResponseApiModel>.FailedNetwork(NetworkError model)
        {
            var verifyInformation = new StampVerifyInformation { Code = model.ErrorCode };
            var hasInternetConnection = model?.Message != StringResource.something_went_wrong_please_check_;
            if (hasInternetConnection && LoginTokenHelper.IsAnonymousUser)
            {
                var anonCounter = new SqlAnonStampValidateCounter();
                anonCounter.DecreaseUsageCounter();
            }

            if (verifyInformation.Result == StampValidateResult.E0V2)
            {
                ShowInvalidStampDialog();
            }
            else if (verifyInformation.Result == StampValidateResult.E0V4 || verifyInformation.Result == StampValidateResult.E0V3)
            {
                var intent = new Intent(this, typeof(CounterfeitStampScannerResultActivity));
                intent.PutExtra("counterfeit_stamp_scanner_result", verifyInformation.Result.ToString());
                intent.PutExtra("counterfeit_stamp_scanner_date", DateHelper.LongDateDayNameFirstWithoutDaySuffix(model.RequestDateTime));
                TransitionHelper.StartActivity(this, intent, thisViewType);
                receivedScan = false;
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The offline message is kept for the no-connection case; otherwise a generic
                    // error is shown.
                    var stringIfNoInternetOrIfNull = hasInternetConnection ? StringResource.something_went_wrong_ : StringResource.something_went_wrong_please_check_;
                    var dialog = new TooltipDialog(this, StringResource.oops, stringIfNoInternetOrIfNull, descriptionHasImage: true);
                    dialog.AddPositiveButton(this, StringResource.try_again, () =>
                    {
                        dialog.Dismiss();
                        receivedScan = false;
                        // The retry runs the whole BarcodeResult path again with the saved code,
                        // so the quota and format checks repeat.
                        BarcodeResult(_scannedBarcode);
                    });
                    dialog.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                        dialog.Dismiss();
                        receivedScan = false;
                        EnableCameraScanning();
                    });
                    dialog.Show();
                    HideLoadingDialog();
                });
                HideLoadingDialog();
            }
        }

        /// <summary>
        /// Guests are treated as over quota. Signed-in users see an error whose OK button signs
        /// them out.
        /// </summary>
        void INetworkAndHttpClient<StampValidateResponseApiModel>.UnauthorisedRequest(string responseString = null)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                ShowQuotaLimitReachedDialog();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_please_, descriptionHasImage: true);
                    dialog.AddPositiveButton(this, StringResource.ok, () =>
                    {
                        dialog.Dismiss();
                        LogUserOut(this);
                    });
                    dialog.Show();
                    HideLoadingDialog();
                });
                HideLoadingDialog();
            }
        }

        #endregion INetworkAndHttpClient
    }
}
