/*
 * Shows one order's header and cards, and receives every network result started from those cards.
 * OnCreate reads the order and the proof-of-posting list from the intent, and ShowTransaction
 * builds a TransactionHistoryAdapter; TransactionHistoryManager raises RefreshUI to rebuild it.
 * Each INetworkAndHttpClient implementation either hands a success to the manager or handles it
 * here, and shows a dialog on failure, some with a retry. The refund path runs through state in
 * TransactionHistoryCache.Instance: the reasons arrive, the form replaces the cards, SubmitRefund
 * sends the chosen reason, and a success updates the selected shipment in place before the cards
 * are rebuilt.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.ConsumerCollection;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// The details of one order (extra key_my_history_shipment, the order as JSON): a card per
    /// shipment, collection and stamp upgrade with their links. Proof of posting is offered for
    /// the items of key_proof_of_postage_history. A refund is asked for on the refund form shown
    /// over the cards.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class OrderHistoryResultActivity : BaseActivity, INetworkAndHttpClient<SendAnItemShipmentLabelModel>, INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>,
                                              INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>, INetworkAndHttpClient<EpopModel>,
                                              INetworkAndHttpClient<RefundReasonsResponseModel>, INetworkAndHttpClient<ShipmentRefund>
    {
        public const string KeyMyHistoryShipment = "key_my_history_shipment";
        public const string KeyProofOfPostageHistory = "key_proof_of_postage_history";

        /// <summary>
        /// Unlike the order, this list gets no fallback, so it holds whatever deserialising the
        /// extra returns, null included.
        /// </summary>
        public List<ProofsOfPostageHistoryEntryModel> ProofOfPostageHistory;

        private Transaction transaction;
        private TransactionHistoryManager transactionHistoryManager;
        private RecyclerView recyclerView;
        private LinearLayout orderDetails;
        private FrameLayout refundContainer;
        /// <summary>
        /// Non-null exactly while the refund form is shown; OnBackClicked and CloseRefund both test
        /// it.
        /// </summary>
        private ShipmentRefundFragment refundFragment;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.PurchaseHistoryOrderDetails;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_order_history_result);

            // A null result is replaced by an empty Transaction, so the header and cards below
            // never read a null order.
            transaction = JsonHelper.Deserialize<Transaction>(Intent.GetStringExtra(KeyMyHistoryShipment)) ?? new Transaction();
            ProofOfPostageHistory = JsonHelper.Deserialize<List<ProofsOfPostageHistoryEntryModel>>(Intent.GetStringExtra(KeyProofOfPostageHistory));

            new CustomToolbar(this, StringResource.order_details, onBackClick: OnBackClicked);
            footer = new Footer(this, thisViewType);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_order_date), transaction.CreatedOnLocal.LongDateWithDaySuffix(), FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_order_reference), transaction.PaymentCode, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_order_total), $"{StringResource.purchased} {StringResource.bullet_point_no_spaces} {transaction.GetPrice()}", FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            orderDetails = FindViewById<LinearLayout>(Resource.Id.ll_order_details);
            refundContainer = FindViewById<FrameLayout>(Resource.Id.refund_container);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view_transaction_history);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            transactionHistoryManager = new TransactionHistoryManager(this);
            // The handler is subscribed before the first build, so any later RefreshUI rebuilds
            // the cards; OnDestroy removes it so the manager stops calling into a finished screen.
            transactionHistoryManager.RefreshUI += ShowTransaction;
            ShowTransaction();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            transactionHistoryManager.RefreshUI -= ShowTransaction;
        }

        /// <summary>
        /// Builds the cards again from the order as it now stands (after a cancel or a refund).
        /// </summary>
        private void ShowTransaction()
        {
            // A new adapter is built each time, so the cards show the current state of the
            // transaction objects, which a refund success changes in place.
            var adapter = new TransactionHistoryAdapter(this, transaction, TealiumViewType.PurchaseHistoryOrderDetails);
            adapter.HideKeyboardHandler += (s, e) => KeyboardHelper.DismissKeyboard(this);
            recyclerView.SetAdapter(adapter);
        }

        public override void OnBackClicked()
        {
            // While the refund form is open, back closes it and stays on the order; the next back
            // leaves the screen.
            if (refundFragment != null)
            {
                CloseRefund();
                return;
            }
            base.OnBackClicked();
        }

        private void CloseRefund()
        {
            // A refund success calls this even when no form is open.
            if (refundFragment == null)
            {
                return;
            }
            // The handler is removed before the fragment, so a removed form can no longer send a
            // refund.
            refundFragment.OnSubmitRefundReasonEvent -= SubmitRefund;
            // CommitAllowingStateLoss lets the removal go through even after the activity's state
            // was saved, which can happen when a network callback runs this.
            SupportFragmentManager.BeginTransaction().Remove(refundFragment).CommitAllowingStateLoss();
            refundFragment = null;
            refundContainer.RemoveAllViews();
            refundContainer.Visibility = ViewStates.Gone;
            orderDetails.Visibility = ViewStates.Visible;
        }

        private void SubmitRefund(object sender, string reasonCode)
        {
            // Kept in the cache so that a retry after a failed request resends the same reason.
            TransactionHistoryCache.Instance.RefundReason = reasonCode;
            // Both ids are read from the cache; either is passed as null when nothing of that kind
            // is selected.
            new HttpClientRequestShipmentRefund(this, BaseHelper.CreateHttpHelperModel(this, new KeyChainHelper().GetKeyChainValue("Send an item").Key))
                .StartRequestRefund(TransactionHistoryCache.Instance.SelectedShipment?.ShipmentIdentifier, reasonCode, TransactionHistoryCache.Instance.SelectedCollection?.CollectionId);
        }

        private void ShowError(NetworkError model, System.Action retry)
        {
            // Try again runs the given retry; Cancel is given no action.
            var dialog = new TooltipDialog(this, model?.Title, model?.Message);
            dialog.AddPositiveButton(this, StringResource.try_again, retry);
            dialog.AddNegativeButton(this, StringResource.cancel);
            dialog.Show();
        }

        /// <summary>
        /// Successes for the label, QR code and collection cancel go to the manager; their failures
        /// get an OK dialog with no retry.
        /// </summary>
        void INetworkAndHttpClient<SendAnItemShipmentLabelModel>.Success(SendAnItemShipmentLabelModel model) => transactionHistoryManager.HandleShipmentLabelSuccess(model);

        void INetworkAndHttpClient<SendAnItemShipmentLabelModel>.FailedNetwork(NetworkError model) =>
            TooltipDialog.ShowOkDialog(this, model?.Title, model?.Message);

        void INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>.Success(SendAnItemShipmentQRCodeModel model) => transactionHistoryManager.HandleQRCodeSuccess(model);

        void INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>.FailedNetwork(NetworkError model) =>
            TooltipDialog.ShowOkDialog(this, model?.Title, model?.Message);

        void INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>.Success(ConsumerCollectionsCancelResponseModel model) => transactionHistoryManager.HandleCollectionCancelSuccess();

        void INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>.FailedNetwork(NetworkError model) =>
            TooltipDialog.ShowOkDialog(this, model?.Title, model?.Message);

        void INetworkAndHttpClient<EpopModel>.Success(EpopModel model) => transactionHistoryManager.HandleEpopSuccess(model);

        void INetworkAndHttpClient<EpopModel>.FailedNetwork(NetworkError model) =>
            transactionHistoryManager.HandleEpopFail(model, () => (recyclerView.GetAdapter() as TransactionHistoryAdapter)?.EpopNetworkRequest(TransactionHistoryCache.Instance.SelectedShipment));

        /// <summary>
        /// The reasons are cached for the refund form, which then takes the place of the cards.
        /// </summary>
        void INetworkAndHttpClient<RefundReasonsResponseModel>.Success(RefundReasonsResponseModel model)
        {
            // No reasons means no form: a generic problem dialog is shown and the cards stay.
            if (model?.RefundReasons == null || model.RefundReasons.Count == 0)
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.sorry_there_was_a_problem_);
                return;
            }
            TransactionHistoryCache.Instance.RefundReasonsModel = model;
            orderDetails.Visibility = ViewStates.Gone;
            refundContainer.Visibility = ViewStates.Visible;
            // Setting this field marks the form as open for OnBackClicked and CloseRefund.
            refundFragment = new ShipmentRefundFragment();
            refundFragment.OnSubmitRefundReasonEvent += SubmitRefund;
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.refund_container, refundFragment).Commit();
        }

        void INetworkAndHttpClient<RefundReasonsResponseModel>.FailedNetwork(NetworkError model) =>
            ShowError(model, () => (recyclerView.GetAdapter() as TransactionHistoryAdapter)?.RefundNetworkCall());

        /// <summary>
        /// The refund (and the collection cancelled with it) shows on the cards at once.
        /// </summary>
        void INetworkAndHttpClient<ShipmentRefund>.Success(ShipmentRefund model)
        {
            var shipment = TransactionHistoryCache.Instance.SelectedShipment;
            if (shipment != null && model != null)
            {
                // Payment and its Refunds list are created if missing so the returned refund can
                // be appended. With no selected shipment or a null model, nothing is added.
                shipment.Payment ??= new ShipmentPayment();
                shipment.Payment.Refunds ??= new List<ShipmentRefund>();
                shipment.Payment.Refunds.Add(model);
            }
            if (TransactionHistoryCache.Instance.SelectedCollection != null)
            {
                // A collection selected alongside the refund is shown as cancelled.
                TransactionHistoryCache.Instance.SelectedCollection.CollectionStatus = MyHistoryHelper.CollectionCancelledStatus;
            }
            // The form is closed before the rebuild, so the cards reappear with the refund on
            // them.
            CloseRefund();
            ShowTransaction();
            TooltipDialog.ShowOkDialog(this, StringResource.refund_requested, StringResource.refund_requested_your_refund_will_);
        }

        void INetworkAndHttpClient<ShipmentRefund>.FailedNetwork(NetworkError model) =>
            ShowError(model, () => SubmitRefund(this, TransactionHistoryCache.Instance.RefundReason));
    }
}
