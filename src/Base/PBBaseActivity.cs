/*
 * Base for the stamp-video screens. OnCreate creates a PennyBlackConnectionManager, and the class
 * also builds bearer strings from decrypted ids and shows error dialogs that record Tealium views
 * and button events. As the anonymous-login client it forwards success and failure to the
 * connection manager. On failure it shows a login prompt when the guest-limit code comes back, and
 * otherwise shows the error dialog with retryAction as the retry. SelveTorEventHandler writes the
 * static barcodeParser.
 */
using Android.OS;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils.PennyBlack;
using System;
using SelveTor.Droid.ConnectionManager;
using Android.Content;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Base
{
    [Android.App.Activity]
    public abstract class PBBaseActivity : BaseActivity, INetworkAndHttpClient<AnonLoginResultModel>
    {
        /// <summary>
        /// Static, so one parsed barcode is shared by every activity. It is assigned by
        /// SelveTorEventHandler when a web page posts AddEDM.
        /// </summary>
        public static PBBarcodeParser barcodeParser;
        protected PennyBlackConnectionManager ConnectionManager;
        /// <summary>
        /// Assign this before a token refresh can fail: FailedNetwork passes it as the retry, and
        /// the try-again button invokes it directly.
        /// </summary>
        public Action retryAction;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ConnectionManager = new PennyBlackConnectionManager(this);

        }
        protected string GetToken(string selectedMediaContentKeyId)
        {
            // The prefix is joined with "=", not a space. For example, if the decrypted value is
            // "abc", the result is "Bearer=abc".
            return "Bearer=" + PBTokenDecryption.Decrypt(selectedMediaContentKeyId);
        }
        internal void ShowErrorDialog(Action retryActionParam, bool closeActivity = true, bool isAddVideoError = false)
        {
            TealiumEventType tealiumEventTypeTryAgain, tealiumEventTypeCancel;
            TealiumViewType tealiumPageAddVideoException;
            // The flag picks which Tealium page is tracked and which try-again and cancel events
            // are tracked; each pair comes from the same view type.
            if (isAddVideoError)
            {
                tealiumPageAddVideoException = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError;
                tealiumEventTypeTryAgain = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError.TryAgainEvent;
                tealiumEventTypeCancel = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError.CancelEvent;
            }
            else 
            {
                tealiumPageAddVideoException = TealiumViewType.ScanYourBarcodedStampError;
                tealiumEventTypeTryAgain = TealiumViewType.ScanYourBarcodedStampError.TryAgainEvent;
                tealiumEventTypeCancel = TealiumViewType.ScanYourBarcodedStampError.CancelEvent;
            }

            // Online shows the generic error message. Offline hands the same arguments to
            // ShowNoInternetDialog, which chooses the analytics again and shows the
            // check-your-connection message instead.
            if (NetworkHelper.IsOnline(this))
            {
                TealiumHelper.TrackView(Application, tealiumPageAddVideoException, TealiumViewType.GetPageErrorMessage(StringResource.something_went_wrong_, "Network/System Validation Error"));
                var _dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_, null, null, false);
                _dialog.AddPositiveButton(this, StringResource.try_again, () =>
                {
                    TealiumHelper.TrackEvent(Application, tealiumEventTypeTryAgain, null);
                    retryActionParam();
                });
                // Cancel tracks its event and then finishes the activity with no animation only
                // when closeActivity is true. Otherwise the user stays on the current screen.
                _dialog.AddNegativeButton(this, StringResource.cancel, () => { 
                
                    TealiumHelper.TrackEvent(Application, tealiumEventTypeCancel, null);
                    if (closeActivity)
                        TransitionHelper.Finish(this, TransitionAnimationType.None); });

                _dialog.Show();
            }
            else
                ShowNoInternetDialog(retryActionParam, closeActivity, isAddVideoError);
        }

        /// <summary>
        /// Matches ShowErrorDialog except for the message string, and it is shown without checking
        /// connectivity.
        /// </summary>
        public void ShowNoInternetDialog(Action retryActionParam, bool closeActivity = true, bool isAddVideoError= false)
        {
            TealiumEventType tealiumEventTypeTryAgain, tealiumEventTypeCancel;
            TealiumViewType tealiumPageAddVideoException;
            if (isAddVideoError)
            {
                tealiumPageAddVideoException = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError;
                tealiumEventTypeTryAgain = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError.TryAgainEvent;
                tealiumEventTypeCancel = TealiumViewType.ScanYourBarcodedStampAddVideoMessageError.CancelEvent;
            }
            else
            {
                tealiumPageAddVideoException = TealiumViewType.ScanYourBarcodedStampError;
                tealiumEventTypeTryAgain = TealiumViewType.ScanYourBarcodedStampError.TryAgainEvent;
                tealiumEventTypeCancel = TealiumViewType.ScanYourBarcodedStampError.CancelEvent;
            }

            TealiumHelper.TrackView(Application, tealiumPageAddVideoException, TealiumViewType.GetPageErrorMessage(StringResource.something_went_wrong_please_check_, "Network/System Validation Error"));
            var _dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_please_check_, null, null, false);
            _dialog.AddPositiveButton(this, StringResource.try_again, () => 
            { 
                TealiumHelper.TrackEvent(Application, tealiumEventTypeTryAgain, null);
                retryActionParam(); 
            });
            _dialog.AddNegativeButton(this, StringResource.cancel, ()=> { 

                TealiumHelper.TrackEvent(Application, tealiumEventTypeCancel, null);
                if (closeActivity)
                    TransitionHelper.Finish(this, TransitionAnimationType.None); });

            _dialog.Show();
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            // The connection manager is created in OnCreate, so a callback before that finds it
            // null and the call is skipped.
            ConnectionManager?.RefreshToken_Success(model);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            ConnectionManager?.RefreshToken_Failed();

            // The code is upper-cased before comparison, so "e0007" also matches. This case shows
            // only the login or register prompt and skips the retry dialog.
            if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
            {
                ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { }, false, null);
                return;
            }

            // Uses the default closeActivity of true, so Cancel finishes the activity.
            ShowErrorDialog(retryAction);
        }
    }
}
