/*
 * Feeds a RecyclerView with a user's past transactions: one row per transaction plus a trailing
 * footer row, or a single empty-state row when the list is empty. UpdateList stores the
 * transactions and rebinds everything. GetItemViewType picks a layout per position,
 * OnCreateViewHolder inflates it, and OnBindViewHolder fills order rows with date, reference,
 * total, item count and up to four action buttons chosen by MyHistoryHelper rules. Button handlers
 * are kept in one shared list so each rebind can detach the old ones before attaching new ones.
 * Clicks start other activities through intents, open a cancel-collection dialog, or start HTTP
 * requests whose results go to the hosting activity, with the selection stored in
 * TransactionHistoryCache beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Activities;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.ConsumerCollection;
using Library.SelveTor.Portable.Models.WebService.Prices;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public partial class OrderHistoryAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Holds the list given to UpdateList and stays null until then, which ItemCount reports as
        /// zero rows.
        /// </summary>
        private List<Transaction> _transactions;
        /// <summary>
        /// Supplies the per-service keys passed to BaseHelper.CreateHttpHelperModel when the
        /// proof-of-posting, label and collection-cancel requests are built.
        /// </summary>
        private readonly KeyChainHelper _keychain = new KeyChainHelper();
        /// <summary>
        /// Local store of proof-of-postage records, read by TryGetTempEpopFile to find a
        /// certificate already saved on the device.
        /// </summary>
        private readonly SqlProofsOfPostage _proofOfPostageService = new SqlProofsOfPostage();

        /// <summary>
        /// Every click handler attached by AddClickEvent across all rows; RemoveClickEvents walks
        /// this list to detach stale handlers from a holder before it is rebound.
        /// </summary>
        private readonly List<EventHandler> _clickEvents = new List<EventHandler>();

        /// <summary>
        /// The inherited activity field is the host used for inflation context, starting
        /// activities, analytics and receiving network results.
        /// </summary>
        public OrderHistoryAdapter(Activity activity) => this.activity = activity;

        /// <summary>
        /// A null list gives 0 rows and an empty list gives 1 row for the empty-state message.
        /// Otherwise there is one row per transaction plus a footer, so 3 transactions give 4 rows.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                switch (_transactions)
                {
                    case null:
                        return 0;
                    case { Count: 0 }:
                        return 1;
                    default:
                        return _transactions.Count + 1;
                }
            }
        }

        /// <summary>
        /// Maps a position to a layout id, which doubles as the view type. With 3 transactions,
        /// positions 0 to 2 are order rows and position 3 is the footer; an empty list makes
        /// position 0 the empty-state row. A null list never reaches this method, since ItemCount
        /// returns 0 then.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_transactions.Count == 0)
            {
                return Resource.Layout.cell_empty_epop_response;
            }

            if (position < _transactions.Count)
            {
                return Resource.Layout.cell_order_history;
            }

            return Resource.Layout.cell_empty_view;
        }

        /// <summary>
        /// Inflates the layout for the view type chosen by GetItemViewType. The empty-state row
        /// gets its image and message here only once, since OnBindViewHolder has no case for it.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);

            switch (viewType)
            {
                case Resource.Layout.cell_empty_epop_response:
                    EmptyEpopViewHolder viewHolderEpop = new EmptyEpopViewHolder(inflater.Inflate(Resource.Layout.cell_empty_epop_response, parent, false), activity);
                    viewHolderEpop.iv_empty.SetImageResource(Resource.Drawable.icon_empty_accounts);
                    viewHolderEpop.tv_message.Text = StringResource.you_havent_purchased_;
                    return viewHolderEpop;

                case Resource.Layout.cell_order_history:
                    var viewHolderHistory = new OrderHistoryViewHolder(inflater.Inflate(Resource.Layout.cell_order_history, parent, false));
                    // The row click is attached once per holder and looks up its transaction at
                    // click time through OnClick, so recycled holders need no rebinding of this
                    // handler.
                    viewHolderHistory.order_history_results.Click += (sender, e) => OnClick(viewHolderHistory);
                    return viewHolderHistory;

                case Resource.Layout.cell_empty_view:
                    EmptyViewHolder viewHolderEmptyView = new EmptyViewHolder(inflater.Inflate(Resource.Layout.cell_empty_view, parent, false), activity);
                    viewHolderEmptyView.tv_message.Text = StringResource.all_of_the_purchases_you_have_made_;
                    return viewHolderEmptyView;

                default:
                    // Unknown view types get no holder.
                    return null;
            }
        }

        /// <summary>
        /// Only the footer and order rows are filled here; the empty-state row was set up at
        /// creation.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            switch (viewHolder.ItemViewType)
            {
                case Resource.Layout.cell_empty_view:
                    if (viewHolder is EmptyViewHolder viewHolderEmptyView)
                    {
                        // The footer text is restyled on each bind with the light face and dark
                        // colour.
                        FontHelper.SetStyle(
                            activity,
                            viewHolderEmptyView.tv_message,
                            StringResource.all_of_the_purchases_you_have_made_,
                            FontSizeType.RandTIntroText,
                            FontFaceType.SFUITextLight,
                            ColorHelper.BlackHex2A2A2D,
                            null,
                            false);
                    }
                    break;

                case Resource.Layout.cell_order_history:

                    if (!(viewHolder is OrderHistoryViewHolder orderHistoryViewHolder))
                    {
                        return;
                    }

                    // Holders are recycled, so the handlers from the row this holder showed before
                    // must be detached before new ones are added.
                    RemoveClickEvents(orderHistoryViewHolder);

                    var transaction = _transactions[position];

                    // Drop-off charge rows show only reference, price, date and a fixed label.
                    // Email, mail icon, arrow and the button bar are hidden, and binding stops
                    // here.
                    if (transaction.IsDropOffCharge())
                    {
                        orderHistoryViewHolder.ReferenceNumber.Text = transaction.PaymentCode;
                        orderHistoryViewHolder.Total.Text           = transaction.GetPrice(); 
                        orderHistoryViewHolder.TransactionDate.Text = transaction.CreatedOnLocal.LongDateWithDaySuffix();
                        orderHistoryViewHolder.ItemsCount.Text      = StringResource.post_office_drop_off_charge;
                        orderHistoryViewHolder.Email.Text           = String.Empty;
                        orderHistoryViewHolder.Email.Visibility     = ViewStates.Gone;

                        orderHistoryViewHolder.Mail.Visibility               = ViewStates.Gone;
                        orderHistoryViewHolder.RightArrow.Visibility         = ViewStates.Gone;
                        orderHistoryViewHolder.Ll_buttons_history.Visibility = ViewStates.Gone;
                        return;
                    }

                    // These four views are made visible again because a recycled holder may last
                    // have shown a drop-off charge row that hid them.
                    orderHistoryViewHolder.Mail.Visibility               = ViewStates.Visible;
                    orderHistoryViewHolder.Email.Visibility              = ViewStates.Visible;
                    orderHistoryViewHolder.RightArrow.Visibility         = ViewStates.Visible;
                    orderHistoryViewHolder.Ll_buttons_history.Visibility = ViewStates.Visible;

                    orderHistoryViewHolder.Email.Text = transaction.TransactionPaymentEmailAddress;

                    var transactionDateDateTime = transaction.CreatedOnLocal;

                    // Texts are cleared so that the empty checks at the end can tell which button
                    // slots stayed unused and hide them.
                    orderHistoryViewHolder.Button1.Text = string.Empty;
                    orderHistoryViewHolder.Button2.Text = string.Empty;
                    orderHistoryViewHolder.Button3.Text = string.Empty;
                    orderHistoryViewHolder.Button4.Text = string.Empty;

                    orderHistoryViewHolder.Button1.Visibility = ViewStates.Visible;
                    orderHistoryViewHolder.Button2.Visibility = ViewStates.Visible;
                    orderHistoryViewHolder.Button3.Visibility = ViewStates.Visible;
                    orderHistoryViewHolder.Button4.Visibility = ViewStates.Visible;

                    orderHistoryViewHolder.TransactionDate.Text = transactionDateDateTime.LongDateWithDaySuffix();
                    orderHistoryViewHolder.ReferenceNumber.Text = transaction.PaymentCode;

                    var price = transaction.GetPrice();
                    // Builds the purchased label, a bullet and the price. The literal spaces plus
                    // the interpolation's own spaces put two spaces on each side of the bullet.
                    orderHistoryViewHolder.Total.Text = $"{StringResource.purchased} {" " + StringResource.bullet_point_no_spaces + " "} {price}";

                    // Shipments are counted whenever that list exists, even if it is empty. Only a
                    // null Shipments list falls back to StampEnhancements, and both null give 0;
                    // for example, null shipments with 2 stamp enhancements count as 2.
                    var shipmentsCount = transaction?.Shipments?.Count ?? transaction?.StampEnhancements?.Count ?? 0;
                    var collectionsCount = transaction?.Collections?.Count ?? 0;

                    orderHistoryViewHolder.ItemsCount.Text = MyHistoryHelper.NItems(shipmentsCount, collectionsCount);
                    // Counts the button slots filled so far. Each Show…Cta helper gets the current
                    // value along with the transaction, and each CTA that is added increments it
                    // before GetNextButton picks slot 1 to 4. The order of the checks below
                    // therefore decides which slot each action lands in.
                    var buttonCount = 0;

                    // Everything in this block reads Shipments[0], so it needs at least one
                    // shipment.
                    if (transaction?.Shipments != null && transaction?.Shipments?.Count > 0)
                    {
                        // The first shipment stands for the whole transaction in the
                        // proof-of-posting, drop-off, send-similar and tracking actions.
                        var firstShipment = transaction.Shipments[0];
                        var firstShipmentTrackingNumber = firstShipment.GetTrackingNumber();
                        // Filled by each shipment's DisplayLabels call, then used to decide
                        // whether the label and QR texts take a plural suffix.
                        var viewedShipmentIds = new List<string>();

                        foreach (var shipment in transaction.Shipments)
                        {
                            shipment.DisplayLabels(viewedShipmentIds);
                        }

                        if (MyHistoryHelper.ShowViewLabelsCtaForTransaction(buttonCount, transaction))
                        {
                            buttonCount++;
                            var viewLabelsLabel = GetNextButton(orderHistoryViewHolder, buttonCount);
                            // The suffix is "s" when more than one shipment remains after
                            // subtracting the collected ids. For example, 3 shipments with 1 id
                            // collected leave 2, so the text is plural; 2 shipments with 1 id
                            // leave 1, so there is no suffix.
                            var labelMultipleSuffix = transaction.Shipments.Count - viewedShipmentIds.Count() > 1 ? "s" : string.Empty;

                            FontHelper.SetStyle(activity, viewLabelsLabel, $"{StringResource.view_label}{labelMultipleSuffix}", FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            // The closure captures this row's transaction, so the label request is
                            // for the row being bound.
                            AddClickEvent(viewLabelsLabel, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.ViewLabelEvent);
                                ViewLabels(transaction);
                            });
                        }

                        // Uses the same plural rule as the label button.
                        if (MyHistoryHelper.ShowViewQrCodesCtaForTransaction(buttonCount, transaction))
                        {
                            buttonCount++;
                            var viewQrCodesLabel = GetNextButton(orderHistoryViewHolder, buttonCount);
                            var qrCodesMultipleSuffix = transaction.Shipments.Count - viewedShipmentIds.Count() > 1 ? "s" : string.Empty;

                            FontHelper.SetStyle(activity, viewQrCodesLabel, $"{StringResource.view_qr_code}{qrCodesMultipleSuffix}", FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(viewQrCodesLabel, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.ViewQrCodeEvent);
                                ViewQRCodes(transaction);
                            });
                        }

                        // Renders up to two buttons and advances buttonCount by reference, so the
                        // checks below see the slots it used.
                        if (MyHistoryHelper.ShowAmendCollectionAndCancelCollectionCtasForTransaction(buttonCount, transaction))
                        {
                            RenderAmendCollectionAndCancelCollectionButtons(orderHistoryViewHolder, transaction, ref buttonCount);
                        }

                        if (MyHistoryHelper.ShowArrangeCollectionCtaForTransaction(buttonCount, transaction))
                        {
                            buttonCount++;
                            var arrangeCollectionLabel = GetNextButton(orderHistoryViewHolder, buttonCount);

                            FontHelper.SetStyle(activity, arrangeCollectionLabel, StringResource.arrange_collection, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(arrangeCollectionLabel, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.ArrangeCollectionEvent);
                                ArrangeCollectionlabel(arrangeCollectionLabel, transaction);
                            });
                        }

                        // A certificate saved on the device and the record from the host's
                        // proof-of-postage history both feed the rule for showing this CTA. The
                        // history is null when the host isn't MyHistoryActivity.
                        var tempProofOfPostageTransactionFile = TryGetTempEpopFile(firstShipment);
                        var proofOfPosting = MyHistoryHelper.Find((activity as MyHistoryActivity)?.ProofOfPostageHistory, firstShipment);

                        if (MyHistoryHelper.ShowProofOfPostingCtaForTransaction(buttonCount, proofOfPosting, tempProofOfPostageTransactionFile, transaction, firstShipment))
                        {
                            buttonCount++;
                            var proofOfPostingCta = GetNextButton(orderHistoryViewHolder, buttonCount);
                            FontHelper.SetStyle(activity, proofOfPostingCta, StringResource.proof_of_posting, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(proofOfPostingCta, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.ViewProofOfPostageEvent);
                                // EpopClick repeats the local lookup at click time instead of
                                // reusing the value found during binding.
                                EpopClick(firstShipment);
                            });
                        }

                        if (MyHistoryHelper.ShowFindNearestDropOffCtaForTransaction(buttonCount, transaction))
                        {
                            buttonCount++;
                            var nearestDropOffCta = GetNextButton(orderHistoryViewHolder, buttonCount);

                            FontHelper.SetStyle(activity, nearestDropOffCta, StringResource.find_nearest_drop_off, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(nearestDropOffCta, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.FindNearestDropOffEvent);
                                GoToFindNearestDropoff(firstShipment);
                            });
                        }

                        if (MyHistoryHelper.ShowSendSimilarItemCtaForTransaction(buttonCount, transaction, firstShipment))
                        {
                            buttonCount++;
                            var sendSimilarItemLabel = GetNextButton(orderHistoryViewHolder, buttonCount);

                            FontHelper.SetStyle(activity, sendSimilarItemLabel, StringResource.send_similar_item, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(sendSimilarItemLabel, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.SendSimilarItemEvent);
                                var intent = new Intent(activity, typeof(SendItemHybridActivity));
                                intent.PutExtra("tv_title", StringResource.send_an_item);
                                // The first shipment is passed as JSON for the send-item screen to
                                // prefill.
                                intent.PutExtra("send_similar_item", JsonHelper.Serialize(firstShipment));
                                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
                            });
                        }

                        if (MyHistoryHelper.ShowTrackThisItemCtaForTransaction(buttonCount, transaction, firstShipment))
                        {
                            buttonCount++;
                            var trackThisItemLabel = GetNextButton(orderHistoryViewHolder, buttonCount);

                            FontHelper.SetStyle(activity, trackThisItemLabel, StringResource.track_this_item, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                            AddClickEvent(trackThisItemLabel, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.TrackThisItemEvent);
                                // Uses the tracking number read during binding.
                                GoToTrackAnItem(firstShipmentTrackingNumber);
                            });
                        }
                    }
                    else if (MyHistoryHelper.ShowAmendCollectionAndCancelCollectionCtasForTransaction(buttonCount, transaction))
                    {
                        RenderAmendCollectionAndCancelCollectionButtons(orderHistoryViewHolder, transaction, ref buttonCount);
                    }

                    // Buttons are laid out in pairs, and a pair is hidden only when both texts are
                    // still empty, so one used slot keeps its partner visible as a blank. With 1
                    // CTA, Button1 and Button2 stay visible while Button3 and Button4 are hidden.
                    if (string.IsNullOrEmpty(orderHistoryViewHolder.Button1.Text) && string.IsNullOrEmpty(orderHistoryViewHolder.Button2.Text))
                    {
                        orderHistoryViewHolder.Button1.Visibility = ViewStates.Gone;
                        orderHistoryViewHolder.Button2.Visibility = ViewStates.Gone;
                    }

                    if (string.IsNullOrEmpty(orderHistoryViewHolder.Button3.Text) && string.IsNullOrEmpty(orderHistoryViewHolder.Button4.Text))
                    {
                        orderHistoryViewHolder.Button3.Visibility = ViewStates.Gone;
                        orderHistoryViewHolder.Button4.Visibility = ViewStates.Gone;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the amend button and then the cancel button, each only if TransactionHasMaxButtons
        /// reports room at the current count. If the limit is reached after amend, cancel is left
        /// out.
        /// </summary>
        private void RenderAmendCollectionAndCancelCollectionButtons(OrderHistoryViewHolder holder, Transaction transaction, ref int buttonCount)
        {
            if (!MyHistoryHelper.TransactionHasMaxButtons(buttonCount))
            {
                buttonCount++;
                var editOrderCta = GetNextButton(holder, buttonCount);
                FontHelper.SetStyle(activity, editOrderCta, StringResource.amend_collection_lc, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                AddClickEvent(editOrderCta, () =>
                {
                    TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.AmendCollectionEvent);
                    AmendCollectionOnClick(transaction);
                });
            }

            if (!MyHistoryHelper.TransactionHasMaxButtons(buttonCount))
            {
                buttonCount++;
                var cancelCollectionCta = GetNextButton(holder, buttonCount);
                FontHelper.SetStyle(activity, cancelCollectionCta, StringResource.cancel_collection, FontSizeType.RandTIntroText, FontFaceType.SFUITextRegular, ColorHelper.RedHexD40918);

                AddClickEvent(cancelCollectionCta, () =>
                {
                    TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.CancelCollectionEvent);
                    CancelCollection(transaction);
                });
            }
        }

        /// <summary>
        /// Opens tracking with the number passed as the tracking_number extra.
        /// </summary>
        private void GoToTrackAnItem(string trackingNumber)
        {
            var newActivity = new Intent(activity, typeof(JourneyTrackAnItem.TrackAnItemActivity));
            newActivity.PutExtra("tracking_number", trackingNumber);

            TransitionHelper.StartActivity(activity, newActivity, ((BaseActivity)activity).thisViewType);
        }

        /// <summary>
        /// Passes the shipment's shipping service identifier for the drop-off screen to use.
        /// </summary>
        private void GoToFindNearestDropoff(Shipment shipment)
        {
            var newActivity = new Intent(activity, typeof(DropOffActivity));
            newActivity.PutExtra(DropOffActivity.ShippingServiceIdentifier, shipment.ShippingServiceIdentifier);

            TransitionHelper.StartActivity(activity, newActivity, ((BaseActivity)activity).thisViewType);
        }

        /// <summary>
        /// Shows a proof of posting for a shipment. A locally stored record with PDF bytes opens
        /// the certificate screen at once. Otherwise the matching record from the host's history is
        /// needed, and without it nothing happens. A record with no 2D barcode is requested by
        /// tracking number; one with a barcode is requested by indicia id together with the decoded
        /// barcode data.
        /// </summary>
        public void EpopClick(Shipment shipment)
        {
            var tempProofOfPostageTransactionFile = TryGetTempEpopFile(shipment);
            // Stored first so the certificate screen or the response handling can read which
            // shipment was chosen.
            TransactionHistoryCache.Instance.SelectedShipment = shipment;

            if (tempProofOfPostageTransactionFile?.PdfBytes != null)
            {
                GoToEpopCertificatePage(tempProofOfPostageTransactionFile.ReferenceNumber, tempProofOfPostageTransactionFile.PdfBytes);
            }
            else
            {
                var proofOfPosting = MyHistoryHelper.Find((activity as MyHistoryActivity)?.ProofOfPostageHistory, shipment);

                if (proofOfPosting is null)
                {
                    return;
                }

                // Responses from both requests below are delivered to the host activity through
                // this interface.
                var networkActivity = activity as INetworkAndHttpClient<EpopModel>;

                if (string.IsNullOrWhiteSpace(proofOfPosting.Label2DBarcode))
                {
                    // The reference number is cached before the request so the response can be
                    // matched to it.
                    TransactionHistoryCache.Instance.SelectedEpopReferenceNumber = shipment.GetTrackingNumber();
                    new HttpClientRequestEPop(networkActivity, BaseHelper.CreateHttpHelperModel(activity, _keychain.GetKeyChainValue("Services Near Me").Key)).StartRequestEpop(
                        TransactionHistoryCache.Instance.SelectedEpopReferenceNumber);
                }
                else
                {
                    TransactionHistoryCache.Instance.SelectedEpopReferenceNumber = shipment.GetIndiciaId();
                    var barcode2DData = BarcodeHelper.GetDataFrom2DBarcode(proofOfPosting?.Label2DBarcode);

                    new HttpClientRequestEPop(networkActivity, BaseHelper.CreateHttpHelperModel(activity, _keychain.GetKeyChainValue("Services Near Me").Key)).StartRequestEpopWithoutStoreFeeder(
                        TransactionHistoryCache.Instance.SelectedEpopReferenceNumber, barcode2DData);
                }
            }
        }

        /// <summary>
        /// isPending goes out as the from-confirmation flag and the PDF bytes as JSON. The footer
        /// type falls back to None when the host isn't a BaseActivity.
        /// </summary>
        private void GoToEpopCertificatePage(string mailPieceId, byte[] pdfBytes, bool isPending = false)
        {
            var newActivity = new Intent(activity, typeof(ProofOfPostingTemporaryActivity));
            newActivity.PutExtra("key_proof_of_postage_mail_piece_id", mailPieceId);
            newActivity.PutExtra("key_is_from_confirmation_activity", isPending);
            newActivity.PutExtra("key_proof_of_postage_pdf_bytes", JsonHelper.Serialize(pdfBytes));
            newActivity.PutExtra("key_came_from_purchase_history", true);
            TransitionHelper.StartActivity(activity, newActivity, (activity as BaseActivity)?.thisViewType ?? FooterViewType.None);
        }

        /// <summary>
        /// Starts the collection booking screen with its title and basket icon.
        /// </summary>
        private void ArrangeCollectionlabel(TextView arrangeCollectionLabel, Transaction transaction)
        {
            var newActivity = new Intent(activity, typeof(ConsumerCollectionsHybridActivity));
            newActivity.PutExtra("tv_title", StringResource.book_a_collection);
            newActivity.PutExtra("set_basket_icon", true);

            TransitionHelper.StartActivity(activity, newActivity, ((BaseActivity)activity).thisViewType);
        }

        /// <summary>
        /// ClearTask with NewTask starts the amend screen in a fresh task, clearing the existing
        /// back stack, including this history screen. The transaction is identified by its id
        /// extra.
        /// </summary>
        private void AmendCollectionOnClick(Transaction transaction)
        {
            var newActivity = new Intent(activity, typeof(TransactionHistoryHybridActivity));
            newActivity.PutExtra("tv_title", StringResource.amend_collection_lc);
            newActivity.PutExtra("set_basket_icon", true);
            newActivity.PutExtra("transaction_id", transaction.TransactionIdentifier);
            newActivity.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            TransitionHelper.StartActivity(activity, newActivity, ((BaseActivity)activity).thisViewType);
        }

        /// <summary>
        /// Requests labels for every non-expired shipment in the transaction, which is cached as
        /// the selected transaction for the response. Ids are sorted and joined with semicolons, so
        /// shipments B and A give "A;B". The response is delivered to the host activity.
        /// </summary>
        public void ViewLabels(Transaction transaction)
        {
            var networkActivity = activity as INetworkAndHttpClient<SendAnItemShipmentLabelModel>;

            TransactionHistoryCache.Instance.SelectedTransaction = transaction;

            var shipmentIds = transaction.Shipments.Where(x => !x.expired).Select(x => x?.ShipmentIdentifier).OrderBy(x => x);

            new HttpClientRequestSendAnItemShipmentLabel(networkActivity, BaseHelper.CreateHttpHelperModel(activity, _keychain.GetKeyChainValue("Send an item").Key)).StartShipmentLabel(string.Join(';', shipmentIds));
        }

        /// <summary>
        /// Asks for confirmation before cancelling a collection. The general setting for a
        /// cancellation charge picks the body text, adds a link to the charge page only when it is
        /// enabled, and switches the negative button between keep collection and back.
        /// </summary>
        public void CancelCollection(Transaction transaction)
        {
            TealiumHelper.TrackView(activity.Application, TealiumViewType.PurchaseHistoryCancelCollectionDialog);

            var enableCancelCollectionCharge = LorviTraGeneralSettingsManager.Instance.EnableCancelCollectionCharge;

            var bodyMainText = enableCancelCollectionCharge
                ? StringResource.for_some_parcels_
                : StringResource.you_will_still_;

            // When the charge is enabled, the word "here" inside the body text becomes a link that
            // opens the cancellation charge page.
            var tooltipDialog = new TooltipDialog(
                activity,
                StringResource.are_you_sure_you_want_to_cancel_your_collection,
                bodyMainText,
                enableCancelCollectionCharge ? HyperlinkHelper.Create(bodyMainText, StringResource.here, () => LinkHelper.OpenUrl(activity, UrlStringResource.cancel_collection_charge)) : null);

            // The transaction is cached before the dialog opens so the cancel response can find
            // it.
            TransactionHistoryCache.Instance.SelectedTransaction = transaction;
            tooltipDialog.AddPositiveButton(activity, StringResource.confirm, () =>
            {
                // Track confirmation of cancel collection to TealiumHelper
                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistoryCancelCollectionDialog.CancelCollectionEvent);

                // Only the first collection is cancelled, and only when it has an id; otherwise an
                // analytics event is logged and no request is sent.
                if (transaction?.Collections?.Count > 0 && transaction?.Collections[0]?.CollectionId != null)
                {
                    TransactionHistoryCache.Instance.SelectedCollection = transaction?.Collections[0];
                    new HttpClientRequestConsumerCollectionsCancel(
                            (activity as INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>),
                            BaseHelper.CreateHttpHelperModel(activity, _keychain.GetKeyChainValue("Consumer Collections").Key))
                        .StartRequest_CancelCollection(transaction?.Collections[0]?.CollectionId);
                }
                else
                {
                    SentryAnalyticsHelper.TrackEvent(typeof(OrderHistoryAdapter), "transactions is null");
                }
            });

            tooltipDialog.AddNegativeButton(activity, enableCancelCollectionCharge ? StringResource.keep_collection : StringResource.back, () => { TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistoryCancelCollectionDialog.BackEvent); });

            tooltipDialog.Show();
        }

        /// <summary>
        /// Maps a slot number to a button, making it and every lower slot visible and the chosen
        /// one clickable. Slots 2 to 4 map directly, while 1 and any other value fall to Button1.
        /// </summary>
        private TextView GetNextButton(OrderHistoryViewHolder cellShipment, int btnCounter)
        {
            switch (btnCounter)
            {
                case 2:
                    cellShipment.Button2.Visibility = ViewStates.Visible;
                    cellShipment.Button1.Visibility = ViewStates.Visible;
                    cellShipment.Button2.Clickable = true;
                    return cellShipment.Button2;
                case 3:
                    cellShipment.Button3.Visibility = ViewStates.Visible;
                    cellShipment.Button2.Visibility = ViewStates.Visible;
                    cellShipment.Button1.Visibility = ViewStates.Visible;
                    cellShipment.Button3.Clickable = true;
                    return cellShipment.Button3;
                case 4:
                    cellShipment.Button4.Visibility = ViewStates.Visible;
                    cellShipment.Button3.Visibility = ViewStates.Visible;
                    cellShipment.Button2.Visibility = ViewStates.Visible;
                    cellShipment.Button1.Visibility = ViewStates.Visible;
                    cellShipment.Button4.Clickable = true;
                    return cellShipment.Button4;
                default:
                    cellShipment.Button1.Visibility = ViewStates.Visible;
                    cellShipment.Button1.Clickable = true;
                    return cellShipment.Button1;
            }
        }

        /// <summary>
        /// Looks up a saved proof of postage by indicia id first, then falls back to the tracking
        /// number; the result is null when neither is stored.
        /// </summary>
        private ProofsOfPostageModel TryGetTempEpopFile(Shipment shipment)
        {
            return _proofOfPostageService.GetItem(shipment.GetIndiciaId()) ?? _proofOfPostageService.GetItem(shipment.GetTrackingNumber());
        }

        /// <summary>
        /// Replaces the list and rebinds every row, so ItemCount and the view types follow the new
        /// list at once.
        /// </summary>
        public void UpdateList(TransactionResponseModel model)
        {
            _transactions = model.Transactions;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Detaches every handler in _clickEvents from all four buttons, so this holder keeps none
        /// of the actions attached while it showed an earlier row.
        /// </summary>
        private void RemoveClickEvents(OrderHistoryViewHolder holder)
        {
            foreach (var clickEvent in _clickEvents)
            {
                holder.Button1.Click -= clickEvent;
                holder.Button2.Click -= clickEvent;
                holder.Button3.Click -= clickEvent;
                holder.Button4.Click -= clickEvent;
            }
        }

        /// <summary>
        /// Wraps the action in an EventHandler and records it so RemoveClickEvents can detach it on
        /// a later bind. A null button is ignored.
        /// </summary>
        private void AddClickEvent(TextView button, Action clickEventAction)
        {
            if (button == null)
            {
                return;
            }

            // The null-conditional call lets a null action be passed without failing when the
            // button is clicked.
            EventHandler clickEvent = (sender, eventArgs) => { clickEventAction?.Invoke(); };
            button.Click += clickEvent;
            _clickEvents.Add(clickEvent);
        }

        private void OnClick(OrderHistoryViewHolder viewHolderHistory)
        {
            // A row with no bound position, such as one awaiting an adapter update, is ignored.
            // The footer and empty rows never get this listener, so only order rows reach here.
            var position      = viewHolderHistory.BindingAdapterPosition;
            if (position == RecyclerView.NoPosition)
            {
                return;
            }
            // The position comes from the holder at click time, so it names the transaction shown
            // now rather than the one at binding.
            var transaction = _transactions[position];

            // Drop-off charge rows open nothing, and neither do transactions with no shipments and
            // no collections (null and empty lists count alike).
            if (!transaction.IsDropOffCharge())
            {
                if (transaction?.Shipments?.Any() == true || transaction?.Collections?.Any() == true)
                {
                    TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistory.OrderDetailsEvent);

                    var newActivity = new Intent(activity, typeof(OrderHistoryResultActivity));
                    // The detail screen gets the transaction as JSON and, when the host has one,
                    // its proof-of-postage history.
                    newActivity.PutExtra("key_my_history_shipment", JsonHelper.Serialize(_transactions[position]));

                    if (activity is MyHistoryActivity myHistoryActivity && myHistoryActivity.ProofOfPostageHistory != null)
                    {
                        newActivity.PutExtra("key_proof_of_postage_history", JsonHelper.Serialize(myHistoryActivity.ProofOfPostageHistory));
                    }

                    // This screen opens with no transition animation.
                    TransitionHelper.StartActivity(activity, newActivity, ((BaseActivity)activity).thisViewType, TransitionAnimationType.None);
                }
            }
        }
    }
}
