/*
 * Shows a proof-of-posting certificate PDF that arrives in the launching Intent, and lets the user
 * download it or track the item. OnCreate reads four extras (mail piece id, confirmation flag, PDF
 * bytes as a JSON string and purchase-history flag) and removes each one from the Intent after
 * reading it. It then sets up the track/done button, the toolbar download action and the inline
 * PDF view. A tracking request is sent through HttpClientRequestTrackingEvents. Its outcome
 * arrives in the explicit INetworkAndHttpClient Success and FailedNetwork handlers, which open a
 * result screen or show a dialog. The mail piece id is shared state used for the PDF file name,
 * the tracking request, the stored no-tracking entry and the external tracking link.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using FFImageLoading.Extensions;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.Errors;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Extensions;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using Microsoft.Maui.ApplicationModel;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Shared;

namespace SelveTor.Droid.JourneyMyHistory
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class ProofOfPostingTemporaryActivity : BaseActivity, INetworkAndHttpClient<TrackingEventsApiModel>
    {
        /// <summary>
        /// Local store where FailedNetwork records mail piece ids that returned a
        /// no-tracking-available error.
        /// </summary>
        private readonly SqlNoTrackingAvailable _sqlNoTrackingAvailable = new SqlNoTrackingAvailable();

        /// <summary>
        /// Intent extra keys that callers use to launch this activity; the PDF extra must hold a
        /// JSON-serialized byte array, not raw bytes.
        /// </summary>
        public const string ProofOfPostageMailPieceId = "key_proof_of_postage_mail_piece_id";
        public const string ProofOfPostageIsFromConfirmationActivity = "key_is_from_confirmation_activity";
        public const string ProofOfPostagePdfBytes = "key_proof_of_postage_pdf_bytes";
        public const string CameFromPurchaseHistory = "key_came_from_purchase_history";

        /// <summary>
        /// Request code passed to StartActivityForResult when opening TrackAnItemSqlResultActivity.
        /// </summary>
        protected const int TrackAnItemResultResultCode = 101;

        private string _mailPieceId;
        private bool _isFromConfirmationActivity;
        private byte[] _pdfBytes;
        private bool _cameFromPurchaseHistory;

        private CustomToolbar _toolbar;

        /// <summary>
        /// Null because OnCreate tracks the view itself, with a view type that depends on the
        /// confirmation flag.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_stamp_delivery_pdf);

            if (IntentHelper.ContainsKey(Intent, ProofOfPostageMailPieceId))
            {
                _mailPieceId = Intent.GetStringExtra(ProofOfPostageMailPieceId);
                // Each extra is cleared once read, so later reads of this Intent no longer see it.
                IntentHelper.ClearKey(Intent, ProofOfPostageMailPieceId);
            }

            if (IntentHelper.ContainsKey(Intent, ProofOfPostageIsFromConfirmationActivity))
            {
                _isFromConfirmationActivity = Intent.GetBooleanExtra(ProofOfPostageIsFromConfirmationActivity, false);
                IntentHelper.ClearKey(Intent, ProofOfPostageIsFromConfirmationActivity);
            }

            if (IntentHelper.ContainsKey(Intent, ProofOfPostagePdfBytes))
            {
                // The bytes travel as a JSON string and are turned back into a byte array here. If
                // the key is absent, _pdfBytes stays null and no PDF is rendered below.
                _pdfBytes = JsonHelper.Deserialize<byte[]>(Intent?.GetStringExtra(ProofOfPostagePdfBytes));
                IntentHelper.ClearKey(Intent, ProofOfPostagePdfBytes);
            }

            if (IntentHelper.ContainsKey(Intent, CameFromPurchaseHistory))
            {
                _cameFromPurchaseHistory = Intent.GetBooleanExtra(CameFromPurchaseHistory, false);
                IntentHelper.ClearKey(Intent, CameFromPurchaseHistory);
            }

            FindViewById<ZoomLinearLayout>(Resource.Id.ll_zoom).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            // Launched from the confirmation flow, the certificate counts as pending; otherwise it
            // is final.
            var viewType = _isFromConfirmationActivity ? TealiumViewType.ProofOfPosting_PendingCertificate : TealiumViewType.ProofOfPosting_FinalCertificate;
            TealiumHelper.TrackView(Application, viewType, null);

            var trackButton = FindViewById<ButtonPrimary>(Resource.Id.bt_track);
            trackButton.Text = _isFromConfirmationActivity ? StringResource.done : StringResource.track;
            trackButton.Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.ProofOfPosting_PendingCertificate.DoneEvent, null);
                // From confirmation the button reads Done and returns to the landing page;
                // otherwise it reads Track and starts a tracking request for _mailPieceId.
                if (_isFromConfirmationActivity)
                    NavigateBackToLandingPage();
                else
                    TrackProofOfPostageDetails();
            };

            // The toolbar's tv_delete control serves as the download action: it is enabled here
            // and its click runs DownloadItem.
            _toolbar = new CustomToolbar(this, StringResource.proof_of_posting, null, null, false, null, false, false, false, false, true);
            trackButton.Visibility = ViewStates.Visible;
            _toolbar.tv_delete.Enabled = true;
            _toolbar.tv_delete.Click += DownloadItem;

            // thisViewType comes from BaseActivity.
            footer = new Footer(this, thisViewType);

            var pdfLinearLayout = FindViewById<ZoomLinearLayout>(Resource.Id.ll_zoom);
            pdfLinearLayout.SetBackgroundColor(Color.White);
            if (_pdfBytes != null)
            {
                // Renders into the zoomable layout, with a file name derived from the mail piece
                // id; DownloadItem calls the same helper with no container and false.
                PDFHelper.ShowPdf(this, _pdfBytes, PDFHelper.PDFFilenameFromString(_mailPieceId), pdfLinearLayout, true);
            }

            // The review prompt only shows for signed-in users, and only when AppReviewManager
            // allows it.
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                if (AppReviewManager.Instance.ShouldDialogBeShown())
                {
                    new EnjoyingOurAppDialog(this, true).Show();
                }
            }
        }

        private void DownloadItem(object sender, EventArgs eventArgs)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.ProofOfPosting_FinalCertificate.DownloadEvent, null);
            PDFHelper.ShowPdf(this, _pdfBytes, PDFHelper.PDFFilenameFromString(_mailPieceId), null, false);
        }

        private void NavigateBackToLandingPage()
        {
            // Brings the landing page to the front with clear-top/single-top behaviour and no
            // transition animation.
            TransitionHelper.StartActivityClearSingleTop<ProofOfPostageLandingPageActivity>(this, animType: TransitionAnimationType.None);
        }

        public override void OnBackClicked()
        {
            base.OnBackClicked();

            // Opened from purchase history, Finish returns to the previous screen; any other entry
            // goes back to the landing page instead.
            if (_cameFromPurchaseHistory)
            {
                Finish();
            }
            else
            {
                NavigateBackToLandingPage();
            }
        }

        private void TrackProofOfPostageDetails()
        {
            // The Key of the keychain entry stored under this name is used to build the HTTP
            // helper model for the request.
            var trackingSecret = new KeyChainHelper().GetKeyChainValue("Tracking ClientId").Key;

            var requestTrackingEvents = new HttpClientRequestTrackingEvents(this, BaseHelper.CreateHttpHelperModel(this, trackingSecret));
            // This activity is passed as the first argument and implements
            // INetworkAndHttpClient<TrackingEventsApiModel>, so Success and FailedNetwork below
            // receive the outcome.
            requestTrackingEvents.StartRequestEvents(_mailPieceId);
        }

        protected void ShowParcelForceDialog()
        {
            TooltipDialog dialog = new TooltipDialog(this, StringResource.switch_to_parcelforce_to_track_this_item, StringResource.the_tracking_code_you_have_entered_);

            dialog.AddPositiveButton(this, StringResource.go_to_parcelforce, () =>
            {
                // Link formed by appending the mail piece id to the base tracking URL.
                LinkHelper.OpenUrl(this, UrlStringResource.parcel_force_track + _mailPieceId);
            });

            dialog.AddNegativeButton(this, StringResource.cancel, () =>
            {
            });

            // Showing is posted to the main thread, so the dialog can be raised from network
            // callbacks.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (dialog != null)
                    dialog.Show();
            });
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model)
        {
            // A null model does nothing; otherwise the mail pieces are passed as JSON to the
            // result screen.
            if (model != null)
            {
                var intent = new Intent(this, typeof(TrackAnItemResultActivity));
                intent.PutExtra(TrackAnItemResultActivity.KeyMailPieces, JsonHelper.Serialize(model.MailPieces));
                TransitionHelper.StartActivity(this, intent, thisViewType);
            }
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork(NetworkError model)
        {
            // A null error is dropped without any UI.
            if (model == null)
                return;

            // A no-tracking-available error is stored against the mail piece id before the
            // stored-result screen opens.
            if (TealiumTrackAnItemError.Network.IsNoTrackingAvailable(model.TealiumErrorCode))
            {
                _sqlNoTrackingAvailable?.InsertEntry(_mailPieceId, model.ErrorCode);

                // Both branches open TrackAnItemSqlResultActivity with the tracking number; only
                // the branch that is not first or second class also passes the server message.
                if (TrackingHelper.IsFirstOrSecondClass(model))
                {
                    Intent intent1st2ndClass = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                    intent1st2ndClass.PutExtra(TrackAnItemSqlResultActivity.KeyTrackingNumber, _mailPieceId);
                    TransitionHelper.StartActivityForResult(this, intent1st2ndClass, TrackAnItemResultResultCode);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                    intent.PutExtra(TrackAnItemSqlResultActivity.KeyTrackingNumber, _mailPieceId);
                    intent.PutExtra(TrackAnItemSqlResultActivity.KeyMessage, model.Message);
                    TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode);
                }
            }
            else
            {
                // A server message equal to this resource string triggers the external tracking
                // dialog instead of the generic error.
                if (model.Message == StringResource.the_reference_number_you_ve_)
                {
                    ShowParcelForceDialog();
                }
                else
                {
                    TooltipDialog dialog;
                    // The connectivity check only chooses the wording; both dialogs offer Try
                    // again and Cancel.
                    if (NetworkHelper.IsOnline(this))
                    {
                        dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_while_retrieving_your_tracking_details);
                    }
                    else
                    {
                        dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_please_check_);
                    }

                    dialog.AddPositiveButton(this, StringResource.try_again, () =>
                    {
                        // Retrying repeats the whole request, including the keychain lookup.
                        TrackProofOfPostageDetails();
                    });

                    dialog.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                    });

                    try
                    {
                        // Check the activity is not in the process of being killed
                        if (!IsFinishing)
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                if (dialog != null)
                                    dialog.Show();
                            });
                    }
                    catch (Exception ex)
                    {
                        // Any exception raised while showing the dialog is reported to Sentry,
                        // tagged with this method's name, instead of being thrown.
                        SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork));
                    }
                }
            }
        }
    }
}
