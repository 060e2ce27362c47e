/*
 * Turns the results of purchase history requests into the user's next step: a PDF viewer, a QR
 * code carousel, the tracking result screen, the proof of posting screen or a dialog. The handlers
 * read the selected shipment, collection and certificate reference from
 * TransactionHistoryCache.Instance, so the screen must set those before the request whose result
 * lands here. New screens start with the host's footer view type. RefreshUI is raised only after a
 * cancelled collection, once the cached collection's status has changed.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyTrackAnItem;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// What the purchase history screens do with the answers they share: labels, QR codes,
    /// certificates, tracking and cancelled collections. RefreshUI asks the screen to show the
    /// orders again after a change.
    /// </summary>
    public class TransactionHistoryManager
    {
        private readonly Activity activity;

        public event Action RefreshUI;

        public TransactionHistoryManager(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// Falls back to FooterViewType.None when the host is not a BaseActivity, so transitions
        /// still work from any Activity.
        /// </summary>
        private FooterViewType ViewType => (activity as BaseActivity)?.thisViewType ?? FooterViewType.None;

        private void ShowProblem()
        {
            TooltipDialog.ShowOkDialog(activity, null, StringResource.sorry_there_was_a_problem_);
        }

        /// <summary>
        /// The labels come as one PDF, opened in the phone's PDF viewer.
        /// </summary>
        public void HandleShipmentLabelSuccess(SendAnItemShipmentLabelModel model)
        {
            if (model?.Label == null)
            {
                ShowProblem();
                return;
            }
            PDFHelper.ShowPdf(activity, model.Label, PDFHelper.ShippingLabelFileName);
        }

        /// <summary>
        /// Shows the codes in the carousel, each beside the shipment it belongs to.
        /// </summary>
        public void HandleQRCodeSuccess(SendAnItemShipmentQRCodeModel model)
        {
            // Prefers the cached list of several shipments. Without it, this is a one-item list of
            // the selected shipment, or an empty list when that is null too.
            var shipments = TransactionHistoryCache.Instance.MultipleShipments ?? new[] { TransactionHistoryCache.Instance.SelectedShipment }.Where(x => x != null).ToList();
            // Each shipment is paired with the first code whose ShipmentIdentifier matches, and
            // shipments with no code are dropped. With shipments A and B but a code only for B,
            // the carousel gets one page, for B, in shipment order.
            var pairs = shipments.Select(s => (shipment: s, code: model?.QRCodes?.FirstOrDefault(c => c.ShipmentIdentifier == s.ShipmentIdentifier)?.QRCode))
                .Where(x => !string.IsNullOrEmpty(x.code)).ToList();
            // The carousel needs a support fragment manager, so a host that is not a
            // FragmentActivity gets the same problem dialog as an answer with no codes.
            if (pairs.Count == 0 || activity is not FragmentActivity fragmentActivity)
            {
                ShowProblem();
                return;
            }
            // Both arrays come from the same filtered pairs, so the code at each index belongs to
            // the shipment at that index.
            new QRCodeCarouselDialog(false, fragmentActivity.SupportFragmentManager, pairs.Select(x => x.code).ToArray(), pairs.Select(x => x.shipment).ToArray());
        }

        public void HandleItemTrackingSuccess(TrackingEventsApiModel model)
        {
            // With no mail pieces, nothing is shown; only HandleItemTrackingFail shows a failure
            // dialog.
            if (model?.MailPieces == null)
            {
                return;
            }
            var intent = new Intent(activity, typeof(TrackAnItemResultActivity));
            intent.PutExtra(TrackAnItemResultActivity.KeyMailPieces, JsonHelper.Serialize(model.MailPieces));
            TransitionHelper.StartActivity(activity, intent, ViewType);
        }

        public void HandleItemTrackingFail(NetworkError model)
        {
            // The server's title and message each replace their default on their own, whenever
            // present.
            var dialog = new TooltipDialog(activity, model?.Title ?? StringResource.oops, model?.Message ?? StringResource.something_went_wrong_while_retrieving_your_tracking_details);
            dialog.AddPositiveButton(activity, StringResource.ok);
            dialog.Show();
        }

        /// <summary>
        /// The collection cancelled is the one cached when the cancel was asked for; the screen
        /// then shows the orders again.
        /// </summary>
        public void HandleCollectionCancelSuccess()
        {
            if (TransactionHistoryCache.Instance.SelectedCollection != null)
            {
                // The status is changed on the cached object itself, so the redrawn list shows the
                // cancel. With nothing cached, the refresh and the dialog still happen.
                TransactionHistoryCache.Instance.SelectedCollection.CollectionStatus = MyHistoryHelper.CollectionCancelledStatus;
            }
            RefreshUI?.Invoke();
            TooltipDialog.ShowOkDialog(activity, StringResource.collection_cancelled, StringResource.your_collection_has_been_cancelled);
        }

        /// <summary>
        /// Keeps the certificate on the phone (so it opens without a request next time) and shows it.
        /// </summary>
        public void HandleEpopSuccess(EpopModel model)
        {
            if (model?.PdfBytes == null)
            {
                ShowProblem();
                return;
            }
            // The reference in the response wins over the one cached with the request. It is both
            // the key the certificate is saved under and the id passed to the next screen.
            string reference = model.ReferenceNumber ?? TransactionHistoryCache.Instance.SelectedEpopReferenceNumber;
            new SqlProofsOfPostage().SaveCertificate(reference, model.PdfBytes);

            var intent = new Intent(activity, typeof(ProofOfPostingTemporaryActivity));
            intent.PutExtra(ProofOfPostingTemporaryActivity.ProofOfPostageMailPieceId, reference);
            intent.PutExtra(ProofOfPostingTemporaryActivity.ProofOfPostagePdfBytes, JsonHelper.Serialize(model.PdfBytes));
            // False when the certificate was opened from the proof of postage landing page.
            intent.PutExtra(ProofOfPostingTemporaryActivity.CameFromPurchaseHistory, activity is not ProofOfPostageLandingPageActivity);
            TransitionHelper.StartActivity(activity, intent, ViewType, TransitionAnimationType.None);
        }

        public void HandleEpopFail(NetworkError model, Action retry)
        {
            var dialog = new TooltipDialog(activity, model?.Title ?? StringResource.oops, model?.Message ?? StringResource.something_went_wrong_please_);
            // Try again runs the caller's retry action; cancel only closes the dialog.
            dialog.AddPositiveButton(activity, StringResource.try_again, retry);
            dialog.AddNegativeButton(activity, StringResource.cancel);
            dialog.Show();
        }
    }
}
