/*
 * Runs tracking for guests. AddBody builds the input field and the track and camera buttons. A tap
 * on Track, a barcode scan or a keyboard action leads into the base class's TrackAnItemAsync with
 * the current ProtectedJourney value. The overrides below are the base class's hooks for starting
 * the request, reading or clearing the number, flagging the input and handling success or failure.
 * Guest-token refreshes and HMPO results arrive through three INetworkAndHttpClient interfaces,
 * and refresh results go to the tracking or HMPO connection manager by token type.
 * referenceNumberTracked keeps the last number sent, for storage and retries, and the static
 * PanNumber carries the number through the HMPO steps.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.Errors;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// Tracking for guests: a tracking number (typed, scanned or read from a receipt) is tracked
    /// with a guest token. The server allows a guest a few items a day; the number tracked last is
    /// kept, with the token's expiry, so it is tracked again for the account once the guest logs in.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class AnonTrackAnItemActivity : TrackAnItemBaseActivity, INetworkAndHttpClient<AnonLoginResultModel>,
        INetworkAndHttpClient<TrackingHmpoErrorModel>, INetworkAndHttpClient<TrackingHmpoApiModel>
    {
        /// <summary>
        /// Request codes that let OnActivityResult tell a barcode scan from a printed-number read.
        /// </summary>
        private const int BarcodeCameraResultCode = 123;
        private const int OcrResultCode = 3210;

        /// <summary>
        /// Static, so it is shared by every instance. The HMPO callbacks read it, and it is emptied
        /// once the HMPO result page has been opened.
        /// </summary>
        public static string PanNumber { get; set; }

        private OutlineEditField trackingNumberInput;
        private MaterialTextInput materialTextInput;
        private TextInputLayout textInputLayout;
        private InputValidator inputValidator;
        private string referenceNumberTracked;

        protected override int ContentViewId => Resource.Layout.activity_anon_track_an_item;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Anon_TrackAnItemSearch;

        /// <summary>
        /// Worked out again on each read: true only when the setting is enabled and the current
        /// user is anonymous.
        /// </summary>
        private static bool ProtectedJourney => CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser;

        protected override void AddBody()
        {
            ConnectionManager = new TrackConnectionManager(this);
            _hmpoConnectionManager = new HmpoConnectionManager(this);
            guestFooter = new GuestFooter(this, FooterViewType.GuestTrackAnItem);

            FindViewById<TextviewPrimary>(Resource.Id.text_view_track_item_title).Text = StringResource.track_an_item;
            FindViewById<TextviewPrimary>(Resource.Id.text_view_enter_your_tracking_code).Text = StringResource.enter_your_tracking_number;
            textInputLayout = FindViewById<TextInputLayout>(Resource.Id.text_input_layout_tracking_number);
            var input = FindViewById<OutlineEditTextPrimary>(Resource.Id.et_tracking_number);
            input.Hint = StringResource.tracking_number;
            // Any editor action on the field starts a track attempt, whatever its ActionId.
            input.EditorAction += (sender, e) => TrackClick();
            // Two validators are set up. OutlineEditField supplies Value, and InputValidator
            // decides validity and gives the empty-code message.
            trackingNumberInput = new OutlineEditField(input, new StringNotEmptyValidator());
            materialTextInput = new MaterialTextInput(textInputLayout, input);
            inputValidator = new InputValidator();
            inputValidator.AddInput(materialTextInput, new StringNotEmptyValidator(StringResource.please_enter_a_tracking_code));

            var track = FindViewById<ButtonPrimary>(Resource.Id.button_track);
            track.Text = StringResource.track;
            track.Click += (sender, e) => TrackClick();
            var camera = FindViewById<ImageView>(Resource.Id.iv_camera);
            camera.ContentDescription = StringResource.scan_barcode;
            camera.Click += (sender, e) => CameraClick();
        }

        private async void TrackClick()
        {
            // Invalid input shows the empty-code error and stops here. Otherwise the error is
            // cleared, invalid characters are removed, and the cleaned number is written back so
            // the field shows what is sent.
            inputValidator.Validate();
            if (!inputValidator.IsValid)
            {
                ViewHelper.SetInvalidShowError(textInputLayout, materialTextInput, StringResource.please_enter_a_tracking_code);
                return;
            }
            ViewHelper.SetValidHideError(textInputLayout, materialTextInput);
            var referenceNumber = TrackingHelper.RemoveInvalidCharactersFromReferenceNumber(trackingNumberInput.Value);
            trackingNumberInput.Input.Text = referenceNumber;
            TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_TrackAnItemSearch.TrackEvent);
            await TrackAnItemAsync(referenceNumber, ProtectedJourney);
        }

        /// <summary>Android 11 and later offer reading the printed number as well as scanning.</summary>
        private void CameraClick()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Anon_TrackAnItemSearch.GuestScanABarcodeEvent);
            // The scan action is built once. It runs directly, or it is one of the two choices the
            // options dialog offers.
            Action scan = () => TransitionHelper.StartActivityForResult(this, new Intent(this, typeof(CameraBarcodeScannerActivity)), BarcodeCameraResultCode, thisViewType, TransitionAnimationType.None);
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.R))
            {
                // The options dialog gets the input field, the scan action and an action that
                // opens OCRActivity with OcrResultCode.
                new TrackAnItemCameraOptionsDialog(this).Show(trackingNumberInput, scan, () => StartActivityForResult(new Intent(this, typeof(OCRActivity)), OcrResultCode));
            }
            else
            {
                scan();
            }
        }

        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only results marked as OK are processed, so a cancelled scan or read changes
            // nothing.
            if (resultCode != Result.Ok)
            {
                return;
            }
            if (requestCode == BarcodeCameraResultCode)
            {
                // A scanned barcode is converted to a tracking number and tracked at once.
                var referenceNumber = TrackingHelper.GetReferenceNumberFromBarcode(data.GetStringExtra(CameraBarcodeScannerActivity.BarcodeResultString));
                trackingNumberInput.Input.Text = referenceNumber;
                await TrackAnItemAsync(referenceNumber, ProtectedJourney);
            }
            else if (requestCode == OcrResultCode)
            {
                // A printed-number read only fills the field, after invalid characters are
                // removed. Tracking waits for the user to press Track.
                trackingNumberInput.Input.Text = TrackingHelper.RemoveInvalidCharactersFromReferenceNumber(data.GetStringExtra(OCRActivity.ResultReferenceNumber));
            }
        }

        /// <summary>
        /// Null until AddBody has created the field.
        /// </summary>
        protected override string GetTrackingNumber() => trackingNumberInput?.Value;

        protected override void SetInputErrorMode()
        {
            ViewHelper.SetInvalidShowError(textInputLayout, materialTextInput, StringResource.we_dont_seem_to_recognize_this_tracking_code_);
        }

        protected override void ClearTrackingNumber()
        {
            trackingNumberInput.Input.Text = string.Empty;
        }

        protected override async Task StartTrackingRequestAsync(string referenceNumber, bool protectedJourney = false)
        {
            // The number is recorded before the request, so the success and failure handlers refer
            // to the number that was sent.
            referenceNumberTracked = referenceNumber;
            await ConnectionManager.StartTrackingRequestAsync(referenceNumber, null, protectedJourney);
        }

        protected override async Task StartTrackingValidatePanNumberAsync(string referenceNumber)
        {
            // ProtectedJourney is worked out at the moment this call is made.
            await _hmpoConnectionManager.StartHmpoValidatePanNumbertAsync(referenceNumber, ProtectedJourney);
        }

        /// <summary>
        /// Counts the item against the guest's day and keeps the number, until the guest token
        /// expires, for tracking again after a login.
        /// </summary>
        protected override TrackingEventsApiModel HandleSuccessTrackingResult(TrackingEventsApiModel model)
        {
            // The day's guest count goes up by one for each successful track. The stored number
            // prefers the server's mail piece id and falls back to the number sent. The stored
            // expiry is the guest token's, or the current time when there is no token.
            new SqlAnonTrackingCount().IncreaseCountByOne();
            var token = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.TrackingEvents);
            new SqlAnonTrackingNumber().Set(model.MailPieces?.MailPieceId ?? referenceNumberTracked, token?.ExpirationTime ?? DateTime.Now);
            return model;
        }

        /// <summary>
        /// A number with no tracking is kept on this device and shown on its own screen; a partner
        /// carrier's number offers their site; anything else can be tried again.
        /// </summary>
        protected override void HandleFailedTrackingRequest(NetworkError model)
        {
            // The message is compared with the resource text itself. A match shows the partner
            // carrier dialog instead of any other handling.
            if (model.Message == StringResource.the_reference_number_you_ve_)
            {
                ShowParcelForceDialog();
                return;
            }
            // The number and error code are stored on the device, and the stored-result page opens
            // for that number. The server's message is passed on only when the item is not first
            // or second class.
            if (TealiumTrackAnItemError.Network.IsNoTrackingAvailable(model.TealiumErrorCode))
            {
                new SqlNoTrackingAvailable().InsertEntry(referenceNumberTracked, model.ErrorCode);
                var intent = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                intent.PutExtra(TrackAnItemSqlResultActivity.KeyTrackingNumber, referenceNumberTracked);
                if (!TrackingHelper.IsFirstOrSecondClass(model))
                {
                    intent.PutExtra(TrackAnItemSqlResultActivity.KeyMessage, model.Message);
                }
                TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.GuestTrackAnItem, TransitionAnimationType.None);
                return;
            }
            // Try again tracks the same number that failed.
            ShowTryAgainDialog(model, async () => await TrackAnItemAsync(referenceNumberTracked, ProtectedJourney));
        }

        private void ShowTryAgainDialog(NetworkError model, Func<Task> retry)
        {
            // The error is recorded as an analytics view before the dialog opens. Whether the
            // device is online picks which of two texts the dialog shows.
            TealiumHelper.TrackView(Application, TealiumViewType.Anon_TrackAnItemSearchError, TealiumViewType.GetPageErrorMessage(model.Message, "System Error"));
            var dialog = new TooltipDialog(this, StringResource.oops, NetworkHelper.IsOnline(this) ? StringResource.something_went_wrong_while_retrieving_your_tracking_details : StringResource.something_went_wrong_please_check_);
            dialog.AddPositiveButton(this, StringResource.try_again, retry);
            // Cancel has no action, so it only closes the dialog.
            dialog.AddNegativeButton(this, StringResource.cancel, null);
            dialog.Show();
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            // The refreshed token goes only to the connection manager whose token type it matches.
            if (model.anonTokenType == AnonTokenType.AnonHmpoToken)
            {
                _hmpoConnectionManager?.RefreshToken_Success(model);
            }
            else
            {
                ConnectionManager?.RefreshToken_Success(model);
            }
        }

        /// <summary>E0007: the device has had all its guest tokens for today.</summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            // Both managers are told of the failure, because a NetworkError carries no token type.
            _hmpoConnectionManager?.RefreshToken_Failed();
            ConnectionManager?.RefreshToken_Failed();
            // The code is compared case-insensitively. On a match the login/register dialog opens
            // with an empty action, and no retry is offered.
            if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
            {
                ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { }, false, null);
                return;
            }
            // This retry reads the number from the field, not from referenceNumberTracked.
            ShowTryAgainDialog(model, async () => await TrackAnItemAsync(GetTrackingNumber(), ProtectedJourney));
        }

        /// <summary>
        /// Token refreshes show no progress of their own.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.StartedNetwork()
        {
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.FinishedNetwork()
        {
        }

        async void INetworkAndHttpClient<TrackingHmpoErrorModel>.Success(TrackingHmpoErrorModel model)
        {
            // After PAN validation passes, the HMPO item is tracked with the number held in
            // PanNumber.
            await ConnectionManager.StartHmpoTrackingRequestAsync(PanNumber, null, ProtectedJourney);
        }

        void INetworkAndHttpClient<TrackingHmpoErrorModel>.FailedNetwork(NetworkError model)
        {
            // This code shows the unrecognised-number dialog instead of offering a retry.
            if (model?.ErrorCode?.ToUpperInvariant() == "E1671")
            {
                TooltipDialog.ShowOkDialog(this, StringResource.oops, StringResource.we_dont_seem_to_recognize_this_tracking_code_);
                return;
            }
            ShowTryAgainDialog(model, async () => await TrackAnItemAsync(PanNumber, ProtectedJourney));
        }

        void INetworkAndHttpClient<TrackingHmpoApiModel>.Success(TrackingHmpoApiModel model)
        {
            var intent = new Intent(this, typeof(TrackAnItemHmpoActivity));
            intent.PutExtra(TrackAnItemHmpoActivity.KeyTrackingNumber, PanNumber);
            intent.PutExtra(TrackAnItemHmpoActivity.KeyHmpoModel, JsonHelper.Serialize(model));
            TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.GuestTrackAnItem, TransitionAnimationType.None);
            // PanNumber is emptied only after the intent has copied it.
            PanNumber = string.Empty;
        }

        /// <summary>The server wants the application's postcode before it lists the documents.</summary>
        void INetworkAndHttpClient<TrackingHmpoApiModel>.FailedNetwork(NetworkError model)
        {
            // The verification page gets PanNumber, which is left in place here.
            var intent = new Intent(this, typeof(TrackAnItemVerifyHmpoActivity));
            intent.PutExtra(TrackAnItemHmpoActivity.KeyTrackingNumber, PanNumber);
            TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.GuestTrackAnItem, TransitionAnimationType.None);
        }
    }
}
