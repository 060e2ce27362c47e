/*
 * Scans a barcoded stamp with a ZXing camera fragment and, from the media search result, sends the
 * user to a video player, an add-video page or an upgrade page. OnCreate first blocks guests who
 * have used up the day's allowance, then checks camera permission; once it is granted,
 * LoadFragment attaches the scanner and starts a countdown. A scan that parses as a stamp stops
 * the countdown and starts a media search. A scan that is not a stamp, or a timeout, opens a
 * try-again dialog whose view-message button fetches media instead. Results come back through the
 * explicit INetworkAndHttpClient callbacks, which build their dialogs on the UI thread and share
 * retryAction and barcodeParser for retries and routing.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.Runtime;
using Android.Widget;
using Google.Android.Material.Snackbar;
using Library.CameraScanner.Droid.Interface;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.PennyBlack;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.PennyBlack;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.Fragments;
using SelveTor.Droid.General;
using SelveTor.Droid.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyLogin;
using System;
using System.Threading.Tasks;
using SelveTor.Droid.Activities;
using Stream = Android.Media.Stream;

namespace SelveTor.Droid.JourneyPennyBlack
{
    /// <summary>
    /// Implements one network callback interface per response model, so ConnectionManager can
    /// deliver media-search, media-list and anonymous-login results to this same instance through
    /// the explicit implementations below.
    /// </summary>
    [Activity]
    public class PB1CameraActivity : PBBaseActivity, ICameraScannerResult, 
        INetworkAndHttpClient<PennyBlackMediasModel>, INetworkAndHttpClient<PennyBlackMediaSearchModel>,
        INetworkAndHttpClient<AnonLoginResultModel>
    {
        public const string BarcodeResultString = "BarcodeResultString";

        /// <summary>
        /// Tag under which the scanner fragment is added and later looked up, so a recreated
        /// activity reuses the existing fragment instead of adding a second one.
        /// </summary>
        public const string ZxingFragTag = "ZxingFragTag";
        /// <summary>
        /// Passed to the permission request and matched in OnRequestPermissionsResult.
        /// </summary>
        private const int RequestCodeCameraPermission = 200;
        /// <summary>
        /// Passed when opening the app settings screen and matched in OnActivityResult to recheck
        /// the camera permission on return.
        /// </summary>
        private const int RequestCodeCameraResult = 300;
        private CameraScannerZXingFragment cameraScannerZXingFragment;
        private CustomTimer customTimer;
        /// <summary>
        /// Limit handed to CustomTimer in LoadFragment; when it runs out before a stamp is read,
        /// TimerFinishEvent shows the not-able-to-read dialog.
        /// </summary>
        private readonly int timeLimit = 7500;
        /// <summary>
        /// Set by retryAction when the parsed barcode has NewEIBBarcodeInformationTypeID true; it
        /// lets one NotFound search response go straight to the player and is then cleared.
        /// </summary>
        private bool isWholesalePBBarcodeStamp;

        /// <summary>
        /// No view type is given for render tracking; the error dialogs below call TrackView
        /// themselves.
        /// </summary>
        public override Library.SelveTor.Portable.Tealium.TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// The scanner under a toolbar whose info button explains what to scan. A guest who has
        /// watched the day's allowance of stamp videos is offered log in or register instead.
        /// </summary>
        protected override async void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.pb1_camera_layout);
            new CustomToolbar(this, StringResource.scan_your_stamp, null, ShowTooltip);

            // Guests get the guest footer and are checked against the day's view count; members
            // get the normal footer.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                FindViewById<Android.Views.View>(Resource.Id.footer).Visibility = Android.Views.ViewStates.Gone;
                guestFooter = new GuestFooter(this, thisViewType);
                // A null count from the database is treated as 0; a count equal to or above
                // DailyViewLimit blocks scanning.
                if ((await (await AnonArStampCountDatabase.Instance).GetTodayCountAsync() ?? 0) >= AnonArStampCountDatabase.DailyViewLimit)
                {
                    var alert = new TooltipDialog(this, StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_);
                    alert.AddPositiveButton(this, StringResource.log_in, GoToLoginAndFinish);
                    alert.AddNegativeButton(this, StringResource.register, CheckAgreedTnCAndFinish);
                    alert.Show();
                    // Returning here skips permission and scanner setup, so the camera never opens
                    // while the limit dialog is shown.
                    return;
                }
            }
            else
            {
                FindViewById<Android.Views.View>(Resource.Id.guest_footer).Visibility = Android.Views.ViewStates.Gone;
                footer = new Footer(this, thisViewType);
            }

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
            {
                LoadFragment();
            }
            else
            {
                RequestCameraPermission();
            }
        }

        /// <summary>
        /// Requests camera permission. If Android says a rationale should be shown, the request is
        /// held back until the user taps OK on an explanatory dialog; otherwise it is made at once.
        /// The answer arrives in OnRequestPermissionsResult under RequestCodeCameraPermission.
        /// </summary>
        private void RequestCameraPermission()
        {
            void requestPermission()
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new[]
                {
                    Manifest.Permission.Camera
                }, RequestCodeCameraPermission);
            }

            if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.Camera))
            {
                var toolTipText = string.Format(StringResource.blank_permission_is_needed_for_blank, StringResource.camera, StringResource.barcode_scanning);
                var alert = new TooltipDialog(this, null, toolTipText);
                alert.AddPositiveButton(this, StringResource.ok, requestPermission);
                alert.Show();
                return;
            }

            requestPermission();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == RequestCodeCameraPermission)
            {
                // An empty grantResults array, as when the request is interrupted, counts as
                // denied. A denial offers the settings screen or going back.
                if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                {
                    LoadFragment();
                }
                else
                {
                    var tooltip = new TooltipDialog(this, StringResource.permissions_denied, StringResource.please_enable_camera_permission);
                    tooltip.AddPositiveButton(this, StringResource.ok, TakeMeToSettings);
                    tooltip.AddNegativeButton(this, StringResource.cancel, OnBackClicked);
                    tooltip.Show();
                }
            }
        }

        /// <summary>
        /// Returning from the settings screen gives no useful result code, so the permission itself
        /// is checked again.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == RequestCodeCameraResult)
            {
                //If visiting permission settings, check whether user has allowed it or don't care.
                if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Granted)
                {
                    //User has manually given permission from permission settings, so open the camera.
                    LoadFragment();
                }
                else
                {                    
                    // The indefinite snackbar stays until the user acts, and its action reopens
                    // the settings screen.
                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), StringResource.permissions_denied, Snackbar.LengthIndefinite)
                            .SetAction(StringResource.change_permission_settings, delegate { TakeMeToSettings(); }).Show();
                }
            }            
        }

        protected override void OnDestroy()
        {
            // The timer is cancelled first so its FinishedEvent cannot fire and show a dialog on a
            // destroyed activity.
            CancelTimer();
            base.OnDestroy();
            // Any exception from removing the scanner fragment during teardown is reported to
            // Sentry rather than thrown.
            try
            {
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

        /// <summary>
        /// Stops the countdown while the explanation is read; only the OK button calls Start again.
        /// </summary>
        private void ShowTooltip()
        {
            customTimer?.Cancel();
            var text = StringResource.scan_your_barcoded_stamp_to_view;
            var alert = new TooltipDialog(this, null, text);
            alert.AddPositiveButton(this, StringResource.ok, delegate
            {
                customTimer?.Start();
            });
            alert.Show();
        }

        /// <summary>
        /// Opens this package's system details page; starting it for a result with
        /// RequestCodeCameraResult makes OnActivityResult recheck the permission.
        /// </summary>
        private void TakeMeToSettings()
        {
            var i = new Intent();
            i.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            i.SetData(Android.Net.Uri.FromParts("package", PackageName, null));
            TransitionHelper.StartActivityForResult(this, i, RequestCodeCameraResult);
        }

        /// <summary>
        /// Reuses a fragment found under ZxingFragTag, for example after recreation, or creates one
        /// that picks the lowest camera resolution matching the display aspect ratio with autofocus
        /// on. CommitAllowingStateLoss lets the transaction go through even if the activity state
        /// has already been saved.
        /// </summary>
        private void UseZXingLibrary()
        {
            cameraScannerZXingFragment = (CameraScannerZXingFragment)SupportFragmentManager.FindFragmentByTag(ZxingFragTag);
            if (cameraScannerZXingFragment == null)
            {
                cameraScannerZXingFragment = new CameraScannerZXingFragment { ScanningOptions = new ZXing.Net.Mobile.MobileBarcodeScanningOptions
                {
                    CameraResolutionSelector = CameraScannerZXingFragment.SelectLowestResolutionMatchingDisplayAspectRatio,
                    DisableAutofocus = false
                } };

                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.FragZxing, cameraScannerZXingFragment, ZxingFragTag).CommitAllowingStateLoss();
            }
            // Set every time, including for a reused fragment, so scan results reach this
            // instance.
            cameraScannerZXingFragment.iCameraScannerResult = this;
        }

        /// <summary>
        /// Opens the player with the search model serialized to JSON and finishes this screen; a
        /// model without an EndpointUrl gets an error dialog whose action finishes instead.
        /// </summary>
        private void GoToPlayer(PennyBlackMediaSearchModel model)
        {
            if (model.EndpointUrl != null)
            {
                var intent = new Intent(this, typeof(PB3VideoPlayerActivity));
                intent.PutExtra(PB3VideoPlayerActivity.KeySearchModel, JsonHelper.Serialize(model));
                TransitionHelper.StartActivity(this, intent);
                Finish();
            }
            else
            {
                ShowErrorDialog(() => TransitionHelper.Finish(this), true);
            }
        }

        /// <summary>
        /// Chooses the next page for a sender. If the landing page would have no buttons, an error
        /// dialog offering the last retryAction is shown instead. An active Sunday delivery upgrade
        /// with a service stamp leads to the upgrade page; anything else leads to the add-video
        /// page. The previous video id is forwarded only when not blank, and this screen finishes
        /// either way.
        /// </summary>
        private void GoToLandingPage(string previouslySelectedVideoId)
        {
            if (PennyBlackManager.Instance.PennyBlackLandingPageWouldHaveNoButtons(barcodeParser))
            {
                ShowErrorDialog(retryAction, true);
                return;
            }

            if (PennyBlackManager.Instance?.UpgradeToSundayDeliveryOption?.IsActive == true &&
                PBBarcodeHelper.IsAnyServiceStamp(barcodeParser))
            {
                var intent = new Intent(this, typeof(BarcodedStampUpgradeActivity));
                if (!string.IsNullOrWhiteSpace(previouslySelectedVideoId))
                    intent.PutExtra("KeyPreviouslySelectedVideoId", previouslySelectedVideoId);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            }
            else
            {
                var intent = new Intent(this, typeof(PB2AddVideoActivity));
                if (!string.IsNullOrWhiteSpace(previouslySelectedVideoId))
                    intent.PutExtra("KeyPreviouslySelectedVideoId", previouslySelectedVideoId);
                TransitionHelper.StartActivity(this,intent,thisViewType);                
            }
            Finish();
        }

        /// <summary>
        /// Stores the search in retryAction so error dialogs can rerun the same work; the timer is
        /// cancelled inside it so the not-able-to-read dialog cannot appear while the request is
        /// running.
        /// </summary>
        public void StartRequestMediaSearch()
        {
            retryAction = () =>
            {
                CancelTimer();
                // Flags wholesale stamps before each search so the NotFound branch for members can
                // send them straight to the player.
                if (barcodeParser is not null and { NewEIBBarcodeInformationTypeID: true })
                {
                    isWholesalePBBarcodeStamp = true;
                }
                ConnectionManager?.StartMediaSearch();
            };
            retryAction();
        }

        /// <summary>
        /// Replaces retryAction with the media list request, made with an empty string argument.
        /// </summary>
        public void StartRequestMedias()
        {
            retryAction = () => { ConnectionManager?.StartMedias(string.Empty); };
            retryAction();
        }

        /// <summary>
        /// Attaches the scanner and starts a new countdown whose expiry runs TimerFinishEvent.
        /// </summary>
        private void LoadFragment()
        {
            UseZXingLibrary();
            customTimer = new CustomTimer(timeLimit);
            customTimer.Start();
            customTimer.FinishedEvent += TimerFinishEvent;
        }

        /// <summary>
        /// Pauses barcode analysis so no result arrives while the dialog is open. Dismissing or
        /// tapping try-again resumes analysis and restarts the timer. View-message cancels the
        /// timer and fetches a media search for guests or the default media list for members.
        /// </summary>
        private void TimerFinishEvent()
        {
            cameraScannerZXingFragment?.PauseAnalysis();

            var wrongBarcodeData = AnalyticsHelper.CreateWrongBarcodeScannedData();
            SentryAnalyticsHelper.TrackEvent(wrongBarcodeData.Title, wrongBarcodeData.Data);
            var alert = new TooltipDialog(this, StringResource.sorry_weve_not_been_able_to_read_your_, StringResource.would_you_like_to_try_again_);
            alert.CancelEvent += (object calert, EventArgs ecalert) =>
            {
                cameraScannerZXingFragment?.ResumeAnalysis();
                customTimer?.Start();
            };
            alert.AddPositiveButton(this, StringResource.try_again, delegate
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.ScanYourBarcodedStampErrorNotAbleToReadStamp.EventTryAgain);
                cameraScannerZXingFragment?.ResumeAnalysis();
                customTimer?.Start();
            });
            alert.AddNegativeButton(this, StringResource.view_message, delegate
            {
                CancelTimer();
                TealiumHelper.TrackEvent(Application, TealiumViewType.ScanYourBarcodedStampErrorNotAbleToReadStamp.EventViewMessage);
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    StartRequestMediaSearch();
                }
                else
                {
                    StartRequestMedias();
                }
            });
            // The dialog and its analytics view are skipped when the activity is already
            // finishing.
            if (!IsFinishing)
            {
                TealiumHelper.TrackView(Application, TealiumViewType.ScanYourBarcodedStampErrorNotAbleToReadStamp, TealiumViewType.GetPageErrorMessage(StringResource.sorry_weve_not_been_able_to_read_your_, "Scanning Error"));
                alert.Show();
            }
        }

        /// <summary>
        /// Unsubscribes and clears the timer, so later customTimer?. calls do nothing and the
        /// handler cannot run again; a second call is a no-op.
        /// </summary>
        private void CancelTimer()
        {
            if (customTimer != null)
            {
                customTimer.Cancel();
                customTimer.FinishedEvent -= TimerFinishEvent;
                customTimer = null;
            }
        }

        /// <summary>
        /// Timer and analysis stop first so no timeout dialog or second scan can interfere while
        /// the result is handled.
        /// </summary>
        void ICameraScannerResult.BarcodeResult(string barcode)
        {
            customTimer?.Cancel();
            cameraScannerZXingFragment?.PauseAnalysis();

            // Plays a beep on the ring stream at volume 100 as feedback for the scan.
            new ToneGenerator(Stream.Ring, 100).StartTone(Tone.PropBeep);

            var parser = PBBarcodeHelper.GetDataFromBarcode(barcode);

            // barcodeParser is updated only for Penny Black stamps, so a wrong scan leaves the
            // previous value in place.
            if (PBBarcodeHelper.IsPennyBlackStamp(parser))
            {
                barcodeParser = parser;
                StartRequestMediaSearch();
                return;
            }
            // Non-stamp barcodes get the same dialog as a timeout, built on the UI thread.
            RunOnUiThread(() =>
            {
                TimerFinishEvent();
            });
        }
        /// <summary>
        /// Adds one to the guest view count, keyed by the anonymous token's expiration time, or by
        /// the current time when there is no token.
        /// </summary>
        private async Task PopulateScanCounterAsync()
        {
            var tokenExpirationTime = new KeyChainHelper().GetAnonToken(Library.SelveTor.Portable.Enums.AnonTokenType.Penny_Black)?.ExpirationTime;

            await (await AnonArStampCountDatabase.Instance).IncreaseCountByOneAsync(tokenExpirationTime ?? DateTime.Now);
        }

        #region NetworkMethods

        /// <summary>
        /// Hands the new anonymous login result to ConnectionManager to complete the token refresh.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            ConnectionManager?.RefreshToken_Success(model);
        }
        /// <summary>
        /// Opens the player with the first media marked IsDefault. If none is marked, including an
        /// empty list, the unavailable dialog is shown and OK finishes the activity.
        /// </summary>
        void INetworkAndHttpClient<PennyBlackMediasModel>.Success(PennyBlackMediasModel model)
        {
            RunOnUiThread(() =>
            {
                foreach (var media in model.Medias)
                {
                    if (media.IsDefault)
                    {
                        GoToPlayer(new PennyBlackMediaSearchModel(media));
                        return;
                    }
                }
                
                //was there no media in the list?
                var alert = new TooltipDialog(this, null, StringResource.sorry_this_feature_is_currently_unavailable_);
                alert.AddPositiveButton(this, StringResource.ok, delegate
                {
                    TransitionHelper.Finish(this);
                });
                alert.Show();
            });
        }

        /// <summary>
        /// Guests always go to the player, and their count is raised in the background after
        /// navigation starts. Members are routed by response: NotFound for a wholesale stamp goes
        /// to the player once; other NotFound responses ask whether they are sending or receiving;
        /// EditOption goes to the landing page; anything else goes to the player.
        /// </summary>
        void INetworkAndHttpClient<PennyBlackMediaSearchModel>.Success(PennyBlackMediaSearchModel model)
        {
            RunOnUiThread(() =>
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    var anonDescription = AnalyticsHelper.CreateReceiverViewedVideoData(model.Id, model.Title);
                    SentryAnalyticsHelper.TrackEvent(anonDescription.Title, anonDescription.Data);
                    GoToPlayer(model);
                    _ = Task.Run(async () =>
                      {
                          await PopulateScanCounterAsync();
                      });
                }
                else
                {
                    if (model.httpCode == System.Net.HttpStatusCode.NotFound && isWholesalePBBarcodeStamp)
                    {
                        isWholesalePBBarcodeStamp = false;
                        var description = AnalyticsHelper.CreateReceiverViewedVideoData(model.Id, model.Title);
                        SentryAnalyticsHelper.TrackEvent(description.Title, description.Data);
                        GoToPlayer(model);
                    }
                    else if (model.httpCode == System.Net.HttpStatusCode.NotFound)
                    {
                        var alert = new TooltipDialog(this, StringResource.are_you_sending_or_, null);
                        alert.AddPositiveButton(this, StringResource.i_am_sending, delegate
                        {
                            TealiumHelper.TrackEvent(Application, TealiumViewType.ScanYourBarcodedStampSendingOrReceivingMessage.EventIAmSending);
                            GoToLandingPage(model?.Id);
                        });
                        alert.AddNegativeButton(this, StringResource.i_am_receiving, delegate
                        {
                            TealiumHelper.TrackEvent(Application, TealiumViewType.ScanYourBarcodedStampSendingOrReceivingMessage.EventIAmReceiving);
                            var description = AnalyticsHelper.CreateReceiverViewedVideoData(model.Id, model.Title);
                            SentryAnalyticsHelper.TrackEvent(description.Title, description.Data);
                            GoToPlayer(model);
                        });
                        // Not cancelable and ignoring outside touches forces a choice between
                        // sending and receiving.
                        alert.SetCanceledOnTouchOutside(false);
                        alert.SetCancelable(false);
                        alert.Show();
                        TealiumHelper.TrackView(Application,TealiumViewType.ScanYourBarcodedStampSendingOrReceivingMessage);
                    }
                    else if (model.EditOption)
                    {
                        GoToLandingPage(model?.Id);
                    }
                    else
                    {
                        var description = AnalyticsHelper.CreateReceiverViewedVideoData(model.Id, model.Title);
                        SentryAnalyticsHelper.TrackEvent(description.Title, description.Data);
                        GoToPlayer(model);
                    }
                }
            });
        }

        /// <summary>
        /// Clears the token refresh state, then shows the guest-limit dialog when the error code is
        /// E0007, compared case-insensitively, or a retry dialog for any other error. The guest
        /// count is raised in the background in both cases.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            RunOnUiThread(() =>
            {
                ConnectionManager?.RefreshToken_Failed();

                //check if its E0007 (limit of counts exceeded)
                if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
                {
                    ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { });
                }
                else
                {
                    ShowErrorDialog(retryAction, true);
                }

                _ = Task.Run(async () =>
                {
                    await PopulateScanCounterAsync();
                });
            
            });
        }

        /// <summary>
        /// Shows a retry dialog; for guests the view count is also raised in the background.
        /// </summary>
        void INetworkAndHttpClient<PennyBlackMediasModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            RunOnUiThread(() =>
            {
                ShowErrorDialog(retryAction, true);
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    _ = Task.Run(async () =>
                      {
                          await PopulateScanCounterAsync();
                      });
                }
            });
        }

        /// <summary>
        /// Shows a retry dialog and leaves the guest count unchanged.
        /// </summary>
        void INetworkAndHttpClient<PennyBlackMediaSearchModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            RunOnUiThread(() =>
            {
                ShowErrorDialog(retryAction, true);
            });
        }

        /// <summary>
        /// The dialog's action flags the main landing page to send the user to login and then logs
        /// the user out.
        /// </summary>
        void INetworkAndHttpClient<PennyBlackMediaSearchModel>.UnauthorisedRequest(string responseString)
        {
            RunOnUiThread(() =>
            {
                void TakeMeToLoginPage()
                {
                    MainLandingPageActivity.SendUserToLoginPage = true;
                    LogUserOut(this);
                }
                ShowErrorDialog(TakeMeToLoginPage, true);
            });
        }
        #endregion

        /// <summary>
        /// Used by the guest-limit Register button: starts the terms check and finishes this
        /// screen.
        /// </summary>
        private void CheckAgreedTnCAndFinish()
        {
            var registerTnCService = new RegisterTnCService(this);
            registerTnCService.CheckAgreedTnC();
            Finish();
        }

        /// <summary>
        /// Used by the guest-limit Log in button: sets the flag that makes back on the login page
        /// return to the main landing page, opens login with clear-top single-top behaviour and
        /// finishes this screen.
        /// </summary>
        private void GoToLoginAndFinish()
        {
            LoginActivity.BackButtonReturnsToMainLandingPage = true;
            TransitionHelper.StartActivityClearSingleTop<LoginActivity>(this);
            Finish();
        }
    }
}
