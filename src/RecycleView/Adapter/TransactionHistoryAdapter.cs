/*
 * Shows one purchase transaction as a RecyclerView list of cards: first its shipments, then its
 * collections, then its stamp upgrades. OnCreateViewHolder builds the card data through
 * CreateExpandableData. That method turns each item into a header, an address block and a list of
 * tappable actions; each action's closure records an analytics event and then opens a screen, a
 * URL or a network request. OnBindViewHolder reads that list back by adapter position and adds
 * each action as a link to alternating left and right columns. Network replies go to the hosting
 * activity, which must implement the matching INetworkAndHttpClient interface, and selections are
 * passed on through TransactionHistoryCache.Instance.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.ConsumerCollection;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.ViewTypes;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.Enums;
using SelveTor.Droid.JourneyTrackAnItem;
using Android.Content;
using SelveTor.Droid.Activities;
using static Android.Provider.CalendarContract;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Portable.Interfaces;
using Android.App;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// Each position maps to one item in one of three transaction lists: indexes below
    /// Shipments.Count are shipments, the next Collections.Count are collections, and the rest are
    /// stamp enhancements.
    /// </summary>
    public class TransactionHistoryAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Supplies the keys that each request method passes to BaseHelper.CreateHttpHelperModel,
        /// looked up by a service name such as "Send an item" or "Consumer Collections".
        /// </summary>
        private KeyChainHelper keychain;
        /// <summary>
        /// Set on every OnCreateViewHolder call, so it refers to the holder created most recently.
        /// </summary>
        private TransactionHistoryAdapterViewHolder headerHolder;
        /// <summary>
        /// The only data source; ItemCount, the binding and the validity checks for collections all
        /// read this instance.
        /// </summary>
        private Transaction transaction;
        private readonly TealiumViewTypePurchaseHistoryOrderDetails _tealiumViewTypePurchaseHistoryOrderDetails;
        /// <summary>
        /// Local store that TryGetTempEpopFile queries for a proof-of-postage PDF saved on the
        /// device.
        /// </summary>
        private SqlProofsOfPostage proofOfPostageService = new SqlProofsOfPostage();
        /// <summary>
        /// Card data in the order CreateExpandableData produces it, indexed by adapter position in
        /// OnBindViewHolder; it stays null until the first holder is created.
        /// </summary>
        private List<TransactionHistoryExpandabeData> listChildData;

        /// <summary>
        /// The activity is kept for inflating views, starting screens and receiving network
        /// callbacks. Many closures cast it to BaseActivity, and the proof-of-posting lookup casts
        /// it to OrderHistoryResultActivity.
        /// </summary>
        public TransactionHistoryAdapter(Android.App.Activity activity,
                                         Transaction transaction,
                                         TealiumViewTypePurchaseHistoryOrderDetails tealiumViewTypePurchaseHistoryOrderDetails)
        {
            // Stored in the activity field that this class uses but does not declare.
            this.activity = activity;
            this.transaction = transaction;
            this._tealiumViewTypePurchaseHistoryOrderDetails = tealiumViewTypePurchaseHistoryOrderDetails;
            // A fresh helper per adapter; every request method reads its keys through it.
            keychain = new KeyChainHelper();
        }

        /// <summary>
        /// The position is the id, so an id names a slot rather than a particular shipment or
        /// collection.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Every row uses one layout, and its resource id doubles as the view type, which
        /// OnCreateViewHolder inflates directly.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return Resource.Layout.item_transaction_history_main;
        }

        /// <summary>
        /// Inflates the single row layout and then rebuilds listChildData from the transaction.
        /// Each holder creation replaces the list, including one passed to Update.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            // HideKeyboardHandler comes from the base adapter and is passed through unchanged.
            headerHolder = new TransactionHistoryAdapterViewHolder(itemView, HideKeyboardHandler, activity);
            listChildData = CreateExpandableData(transaction);
            return headerHolder;
        }

        /// <summary>
        /// Counts the three lists together and treats a null list as zero. For example, 2
        /// shipments, 1 collection and no stamp upgrades give 3 rows.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return (transaction.Shipments?.Count ?? 0) + (transaction.Collections?.Count ?? 0) + (transaction.StampEnhancements?.Count ?? 0);
            }
        }

        /// <summary>
        /// Holders are reused, so each branch sets the visibility of every shared view it depends
        /// on and clears both button columns before adding new links. Positions past the shipments
        /// and collections match neither branch here.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (transaction.Shipments != null && transaction.Shipments.Count > 0 && position < transaction.Shipments.Count)
            {
                // The pattern match skips binding when the holder is not this adapter's own type.
                if (holder is TransactionHistoryAdapterViewHolder myGroupViewHolder)
                {
                    // Empties both columns before refilling them, so a reused holder does not keep
                    // links from its earlier item.
                    myGroupViewHolder.ll_buttons_left_stack.RemoveAllViews();
                    myGroupViewHolder.ll_buttons_right_stack.RemoveAllViews();

                    var shipment = transaction.Shipments[position];
                    // Main data

                    string addressTo = MyHistoryHelper.ShipmentToAddressWithLineBreaks(shipment);
                    string addressFrom = MyHistoryHelper.ShipmentFromAddressWithLineBreaks(shipment);

                    myGroupViewHolder.tv_Subtitle.Text = MyHistoryHelper.GetWeightAndFormat(shipment);
                    myGroupViewHolder.tv_Title.Text = shipment.ShippingServiceName;
                    myGroupViewHolder.tv_price.Text = MyHistoryHelper.GetPrice(shipment);
                    // The label text and the amount come from helpers; the compensation value is
                    // appended after a single space.
                    myGroupViewHolder.tv_info_2.Text = StringResource.compensation_up_to + " " + MyHistoryHelper.GetCompensation(shipment);

                    // Chooses the card border colour from a substring of the service name: "1st
                    // Class" gets red, "2nd Class" gets blue, and anything else gets plain white.
                    if (transaction.Shipments[position].ShippingServiceName.Contains("1st Class"))
                        myGroupViewHolder.ll_root.SetBackgroundResource(Resource.Drawable.bg_bordered_washed_red_white);
                    else if (transaction.Shipments[position].ShippingServiceName.Contains("2nd Class"))
                        myGroupViewHolder.ll_root.SetBackgroundResource(Resource.Drawable.bg_bordered_washed_blue_white);
                    else
                        myGroupViewHolder.ll_root.SetBackgroundResource(Resource.Drawable.bg_bordered_white);

                    // send to
                    myGroupViewHolder.tv_to_address.Visibility = ViewStates.Visible;
                    myGroupViewHolder.ll_to.Visibility = ViewStates.Visible;

                    myGroupViewHolder.tv_to_address.Text = addressTo;
                    myGroupViewHolder.tv_from_address.Text = addressFrom;

                    // Hides the views that only collections use.
                    myGroupViewHolder.ll_collection_status.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_info_1.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_info_3.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_Collection_Title.Visibility = ViewStates.Gone;

                    myGroupViewHolder.tv_Subtitle.Visibility = ViewStates.Visible;

                    // The refund date from the out parameter is not used here; only the flag
                    // decides whether the status banner is shown.
                    var isShipmentRefunded = MyHistoryHelper.IsShipmentRefunded(shipment, out DateTime? refundedDate);
                    if (isShipmentRefunded)
                    {
                        myGroupViewHolder.ll_collection_status.Visibility = ViewStates.Gone;
                        // Shows the refund notice, styling the refund_requested part of the text
                        // in the given colour.
                        myGroupViewHolder.tv_status.SetStringStyleColor(StringResource.refund_requested_your_refund_will_, ColorHelper.BlackHex2A2A2D,
                                                                          StringResource.refund_requested, true);
                        myGroupViewHolder.ll_status.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        myGroupViewHolder.ll_collection_status.Visibility = ViewStates.Gone;
                        myGroupViewHolder.ll_status.Visibility = ViewStates.Gone;
                    }

                    myGroupViewHolder.tv_to.Visibility = ViewStates.Visible;
                    myGroupViewHolder.tv_to_address.Visibility = ViewStates.Visible;

                    // Depends on listChildData having been built; the shipment at this position
                    // has the same index there when no shipment in the list was null.
                    var expandableData = listChildData[position];

                    // Each action becomes a red text link whose click runs the closure built in
                    // CreateExpandableData.
                    for (var i = 0; i < expandableData.DataChild.Actions.Count; ++i)
                    {
                        ExpandableAction btnResult = expandableData.DataChild.Actions[i];
                        var txBtn = new TextviewPrimary(activity);
                        FontHelper.SetStyle(activity, txBtn, string.Empty, Library.SelveTor.Portable.Enums.FontSizeType.Body5,
                                            Library.SelveTor.Portable.Enums.FontFaceType.Regular,
                                            ColorHelper.RedHexD40918);
                        txBtn.SetTextLink(btnResult.ActionName, ColorHelper.RedHexD40918,
                                          ColorHelper.WarmRedHexB70D12, btnResult.Action,
                                          Library.SelveTor.Portable.Enums.FontSizeType.Body5,
                                          true, true);

                        var msgLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                            ViewGroup.LayoutParams.WrapContent);
                        // A 45-pixel bottom margin spaces the stacked shipment links; collection
                        // links use 14.
                        msgLayoutParams.SetMargins(0, 0, 0, 45);
                        txBtn.LayoutParameters = msgLayoutParams;
                        txBtn.Gravity = GravityFlags.Left;

                        // Even indexes go to the left column and odd indexes to the right; with
                        // four actions, 0 and 2 land left and 1 and 3 land right. The i == 0 test
                        // is already covered by i % 2 == 0.
                        if (i == 0 || i % 2 == 0)
                            myGroupViewHolder.ll_buttons_left_stack.AddView(txBtn);
                        else
                            myGroupViewHolder.ll_buttons_right_stack.AddView(txBtn);
                    }

                    // The tracking row and the supplementary-charge row are only made visible
                    // here, never hidden again in this branch.
                    var trackingNumber = MyHistoryHelper.ShowTrackingNumber(shipment);
                    if (!string.IsNullOrWhiteSpace(trackingNumber))
                    {
                        myGroupViewHolder.ll_tracking_number.Visibility = ViewStates.Visible;
                        myGroupViewHolder.tv_tracking_number.Text = trackingNumber;
                    }

                    var supplementMessage = MyHistoryHelper.ShouldShowSupplementMessage(shipment);
                    if (!string.IsNullOrWhiteSpace(supplementMessage))
                    {
                        myGroupViewHolder.ll_supplementary_charge.Visibility = ViewStates.Visible;
                        myGroupViewHolder.tv_supplementary_charge.Text = supplementMessage;
                    }
                }
            }
            else if (transaction.Collections != null && transaction.Collections.Count > 0 && position - transaction?.Shipments?.Count < transaction?.Collections?.Count)
            {
                var collection = transaction.Collections[position - transaction.Shipments.Count];
                if (holder is TransactionHistoryAdapterViewHolder myGroupViewHolder)
                {
                    myGroupViewHolder.ll_root.SetBackgroundResource(Resource.Drawable.bg_bordered_white);

                    // Formats with invariant culture so day and month names stay in English, e.g.
                    // "Tuesday 3__ March". The __ placeholder is then replaced with whatever
                    // DateHelper.GetDaySuffix returns for that date.
                    myGroupViewHolder.tv_info_1.Text = collection.CollectionDateTime.ToString("dddd d__ MMMM", DateTimeFormatInfo.InvariantInfo)
                        .Replace("__", DateHelper.GetDaySuffix(collection.CollectionDateTime));
                    myGroupViewHolder.tv_info_3.Text = collection.CollectionId;
                    myGroupViewHolder.tv_price.Text = MyHistoryHelper.GetPrice(collection);
                    myGroupViewHolder.tv_Collection_Title.Text = StringResource.collection;

                    var collFromAdress = MyHistoryHelper.CollectionFromAddressWithLineBreaks(collection);

                    myGroupViewHolder.tv_from_address.Text = collFromAdress;

                    // Collections always show the label reminder; its bring_my_label part is
                    // highlighted.
                    myGroupViewHolder.ll_collection_status.Visibility = ViewStates.Visible;
                    myGroupViewHolder.tv_collection_status.SetStringStyleColor(StringResource.please_be_aware_that_your_collection_postcode_,
                                                                               ColorHelper.BlackHex2A2A2D,
                                                                               StringResource.bring_my_label, true);

                    // Hides the destination and subtitle views and shows the collection-only
                    // views, which undoes what a shipment bind left on a reused holder.
                    myGroupViewHolder.tv_to.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_to_address.Visibility = ViewStates.Gone;
                    myGroupViewHolder.ll_to.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_info_3.Visibility = ViewStates.Visible;
                    myGroupViewHolder.tv_Collection_Title.Visibility = ViewStates.Visible;
                    myGroupViewHolder.tv_Subtitle.Visibility = ViewStates.Gone;
                    myGroupViewHolder.tv_info_1.Visibility = ViewStates.Visible;
                    myGroupViewHolder.tv_info_2.Visibility = ViewStates.Gone;

                    myGroupViewHolder.ll_buttons_left_stack.RemoveAllViews();
                    myGroupViewHolder.ll_buttons_right_stack.RemoveAllViews();

                    // Compares the status to the shared cancelled constant, while
                    // CreateExpandableData compares against the literal "Cancelled".
                    if (collection.CollectionStatus == MyHistoryHelper.CollectionCancelledStatus)
                    {
                        myGroupViewHolder.ll_status.Visibility = ViewStates.Visible;
                        myGroupViewHolder.tv_status.SetStringStyleColor(StringResource.collection_cancelled, ColorHelper.BlackHex2A2A2D,
                                                                          StringResource.collection_cancelled, true);
                    }
                    else
                    {
                        myGroupViewHolder.ll_status.Visibility = ViewStates.Gone;
                    }

                    // Like shipments, the list entry uses the same adapter position, because
                    // collection entries follow the shipment entries in listChildData.
                    var expandableData = listChildData[position];

                    // Builds links as the shipment branch does, in the same even-left, odd-right
                    // layout, but without the FontHelper styling step.
                    for (var i = 0; i < expandableData.DataChild.Actions.Count; ++i)
                    {
                        ExpandableAction btnResult = expandableData.DataChild.Actions[i];

                        var textView = new TextviewPrimary(activity);
                        textView.SetTextLink(btnResult.ActionName, ColorHelper.RedHexD40918,
                                             ColorHelper.WarmRedHexB70D12, btnResult.Action,
                                             Library.SelveTor.Portable.Enums.FontSizeType.Body5,
                                             true, true);

                        var msgLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                            ViewGroup.LayoutParams.WrapContent);
                        msgLayoutParams.SetMargins(0, 0, 0, 14);
                        textView.LayoutParameters = msgLayoutParams;
                        textView.Gravity = GravityFlags.Left;

                        if (i == 0 || i % 2 == 0)
                            myGroupViewHolder.ll_buttons_left_stack.AddView(textView);
                        else
                            myGroupViewHolder.ll_buttons_right_stack.AddView(textView);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one entry for each non-null shipment, then for each collection, then for each
        /// stamp enhancement. Ids run from 0 in that order, matching the order ItemCount counts.
        /// Which actions a card gets depends on refund state, label expiry and the transaction's
        /// collections. Each action is a closure over its item and the activity, so it runs on tap
        /// rather than while the list is built.
        /// </summary>
        public List<TransactionHistoryExpandabeData> CreateExpandableData(Transaction transactionParam)
        {
            List<TransactionHistoryExpandabeData> list = new List<TransactionHistoryExpandabeData>();
            int ID = 0;

            // Shared by every shipment that qualifies for a collection. It opens the collection
            // booking screen for the whole transaction, not for a single shipment.
            Action trackEventListenerForArrangeCollection = () =>
            {
                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.ArrangeCollectionEvent);

                var intent = new Intent(activity, typeof(ConsumerCollectionsHybridActivity));
                intent.PutExtra("tv_title", StringResource.book_a_collection);
                intent.PutExtra("transaction_id", transactionParam.TransactionIdentifier);
                intent.PutExtra("set_basket_icon", true);
                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
            };

            // ClearTask together with NewTask starts the amend screen as the root of a new task
            // and clears the current task.
            Action trackEventListenerForAmendCollection = () =>
            {
                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.AmendCollectionEvent);
                var intent = new Intent(activity, typeof(TransactionHistoryHybridActivity));
                intent.PutExtra("tv_title", StringResource.amend_collection_lc);
                intent.PutExtra("transaction_id", transactionParam.TransactionIdentifier);
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
            };

            // Null shipments are skipped without adding an entry, which moves the later entries up
            // by one compared with their adapter positions.
            foreach (var shipment in transactionParam.Shipments)
            {
                if (shipment != null)
                {
                    TransactionExpandableGroupHeader header = new TransactionExpandableGroupHeader()
                    {
                        Id = shipment.ShipmentIdentifier,
                        Title = shipment.ShippingServiceName,
                        Subtitle = MyHistoryHelper.GetWeightAndFormat(shipment),
                        Info_One = new FieldInfo() { TextVal = MyHistoryHelper.GetTrackingNumber(shipment) },
                        Info_Two = new FieldInfo() { TextVal = StringResource.compensation_up_to + " " + MyHistoryHelper.GetCompensation(shipment) },
                        Price_Total = MyHistoryHelper.GetPrice(shipment)
                    };

                    // Only the first refund's request date is shown. The code assumes Payment is
                    // non-null.
                    if (shipment.Payment.Refunds != null && shipment.Payment.Refunds.Any())
                    {
                        header.Info_Three = new FieldInfo() { TextColor = ColorHelper.RedHexD40918,
                                                              TextVal = $"{ StringResource.refund_requested}: " +
                                                              $"{ DateHelper.ShortDate(shipment.Payment.Refunds[0].RequestedOn) }" };
                    }

                    var addressTo = MyHistoryHelper.ShipmentToAddressWithLineBreaks(shipment);
                    var addressFrom = MyHistoryHelper.ShipmentFromAddressWithLineBreaks(shipment);

                    TransactionExpandableListItem childData = new TransactionExpandableListItem()
                    {
                        AddressTo = addressTo,
                        AddressFrom = addressFrom
                    };

                    List<ExpandableAction> exList = new List<ExpandableAction>();

                    var isLabelExpired = MyHistoryHelper.IsLabelExpiered(shipment);
                    // Computed once per shipment; most of the action rules below check these two
                    // flags.
                    var isShipmentRefunded = MyHistoryHelper.IsShipmentRefunded(shipment, out DateTime? refundedDate);

                    // Only shipments that are neither expired nor refunded get View label. The
                    // assignment runs while the list is built, so after the loop the cache holds
                    // the last such shipment; the click itself passes its shipment to the request
                    // directly.
                    if (!isLabelExpired && !isShipmentRefunded)
                    {
                        TransactionHistoryCache.Instance.SelectedShipment = shipment;
                        var viewLabel = new ExpandableAction() { ActionName = StringResource.view_label, Action = () =>
                        {
                            TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.ViewLabelEvent);
                            ShipmentLabelNetworkCall(shipment);
                        } };
                        exList.Add(viewLabel);
                    }

                    // The QR code action also needs the helper to allow a QR code. The click puts
                    // the shipment in the cache, both as the selection and as a one-item list,
                    // before the request is sent.
                    if (!MyHistoryHelper.HideQRCode(shipment) && !isLabelExpired && !isShipmentRefunded)
                    {
                        var viewQrCode = new ExpandableAction() { ActionName = StringResource.view_qr_code, Action = () =>
                        {
                            TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.ViewQrCodeEvent);
                            TransactionHistoryCache.Instance.SelectedShipment = shipment;
                            TransactionHistoryCache.Instance.MultipleShipments = new List<Shipment> { shipment };
                            this.QrCodeNetworkCall(shipment);
                        } };
                        exList.Add(viewQrCode);
                    }

                    if (shipment.Packages != null)
                    {
                        // Offered when the transaction has no collections, or when no
                        // non-cancelled collection's first item matches this shipment's first
                        // package by tracking number or indicia id. In both cases the shipment
                        // must be neither refunded nor expired.
                        if ((transactionParam.Collections.Count < 1 || IsArrangeCollectionRequired(shipment?.Packages?.FirstOrDefault()?.TrackingNumber,
                            shipment?.Packages?.FirstOrDefault()?.IndiciaId)) && !isShipmentRefunded && !isLabelExpired)
                        {
                            ExpandableAction arrangeCollection = new ExpandableAction() { ActionName = StringResource.arrange_collection, Action = trackEventListenerForArrangeCollection };
                            exList.Add(arrangeCollection);
                        }
                    }

                    // && binds tighter than ||. Proof of posting is therefore blocked when the
                    // shipment is ineligible or refunded, or when it is expired, is the only
                    // shipment, and the transaction has collections but none of them is still
                    // valid.
                    if (!(MyHistoryHelper.IsIneligibleForEpop(shipment) ||
                         isShipmentRefunded ||
                         isLabelExpired &&
                         transactionParam?.Shipments?.Count == 1 &&
                         transactionParam.Collections != null && !DoesTransactionContainAnyVaildCollections()))

                    {
                        // The link appears only if a PDF is stored locally or the activity's
                        // cached history has an entry for this shipment; EpopNetworkRequest later
                        // uses the same two sources in that order.
                        var proofOfpPostage = TryGetTempEpopFile(shipment);
                        var epopModel = MyHistoryHelper.Find((activity as OrderHistoryResultActivity)?.ProofOfPostageHistory, shipment);

                        if (proofOfpPostage?.PdfBytes != null || epopModel != null)
                        {
                            var viewProofOfPostage = new ExpandableAction()
                            {
                                ActionName = StringResource.proof_of_posting,
                                Action = () =>
                                {
                                    TealiumHelper.TrackEvent(activity.Application,
                                                             _tealiumViewTypePurchaseHistoryOrderDetails.ViewProofOfPostageEvent);
                                    EpopNetworkRequest(shipment);
                                }
                            };
                            exList.Add(viewProofOfPostage);
                        }
                    }

                    // Drop-off search is offered only for live shipments in a transaction with
                    // more than one shipment and no valid collection.
                    if (!isLabelExpired && !isShipmentRefunded && !DoesTransactionContainAnyVaildCollections() && transactionParam?.Shipments?.Count > 1)
                    {
                        ExpandableAction findMyNearest = new ExpandableAction()
                        {
                            ActionName = StringResource.find_your_nearest_drop_off,
                            Action = () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.FindNearestDropOffEvent);
                                var intent = new Intent(activity, typeof(DropOffActivity));
                                // The shipment's service identifier is passed so the drop-off
                                // screen can look up locations for that service.
                                intent.PutExtra(DropOffActivity.ShippingServiceIdentifier, shipment.ShippingServiceIdentifier);
                                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
                            }
                        };
                        exList.Add(findMyNearest);
                    }

                    if (!isShipmentRefunded)
                    {
                        var sendSimiliarItem = new ExpandableAction()
                        {
                            ActionName = StringResource.send_similar_item,
                            Action = () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.SendSimilarItemEvent);
                                var intent = new Intent(activity, typeof(SendItemHybridActivity));
                                intent.PutExtra("tv_title", StringResource.send_an_item);
                                // Passes the whole shipment as JSON so the send screen can start
                                // pre-filled.
                                intent.PutExtra("send_similar_item", JsonHelper.Serialize(shipment));
                                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
                            }
                        };
                        exList.Add(sendSimiliarItem);
                    }

                    if (!MyHistoryHelper.IsIneligibleForTracking(shipment) && !isShipmentRefunded)
                    {
                        var trackThisItem = new ExpandableAction()
                        {
                            ActionName = StringResource.track_this_item,
                            Action = () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.TrackThisItemEvent);
                                // The tracking number is read again when tapped rather than reused
                                // from the header built earlier.
                                var trackingNumber = MyHistoryHelper.GetTrackingNumber(shipment);

                                var intent = new Intent(activity, typeof(TrackAnItemActivity));
                                intent.PutExtra("tracking_number", trackingNumber);
                                TransitionHelper.StartActivity(activity, intent, ((BaseActivity)activity).thisViewType);
                            }
                        };
                        exList.Add(trackThisItem);
                    }

                    // The refund click stores the shipment, plus its non-cancelled collection if
                    // it has one, in the cache, then asks for refund reasons. The result arrives
                    // at the activity.
                    if (!isShipmentRefunded && MyHistoryHelper.CanRefundShipment(shipment))
                    {
                        var requestRefund = new ExpandableAction()
                        {
                            ActionName = StringResource.request_refund,
                            Action = () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.RequestRefundEvent);

                                TransactionHistoryCache.Instance.SelectedShipment = shipment;
                                Collection collection = null;
                                // The collection lookup runs only when the transaction has
                                // collections and the shipment has at least one package; otherwise
                                // null is stored, clearing any earlier selection.
                                if (transactionParam.Collections != null && transactionParam.Collections.Count > 0 && shipment.Packages != null && shipment.Packages.Any())
                                {
                                    collection = DoesShipmentHaveACollection(shipment.Packages[0].TrackingNumber, shipment.Packages[0].IndiciaId);
                                }
                                TransactionHistoryCache.Instance.SelectedCollection = collection;
                                this.RefundNetworkCall();
                            }
                        };
                        exList.Add(requestRefund);
                    }

                    childData.Actions = exList;
                    list.Add(new TransactionHistoryExpandabeData() { Id = ID++, Headers = header, DataChild = childData });
                }
            };

            // Collections are expected to have a non-null Items list, because the item count is
            // read directly.
            foreach (var collection in transactionParam.Collections)
            {
                int itemCount = collection.Items.Count;
                TransactionExpandableGroupHeader header = new TransactionExpandableGroupHeader()
                {
                    Id = collection.CollectionId,
                    Title = StringResource.collection,
                    Subtitle = MyHistoryHelper.NItems(itemCount),
                    Price_Total = MyHistoryHelper.GetPrice(collection)
                };

                header.Info_One = new FieldInfo() { TextVal = collection.CollectionId };
                // Uses the literal status string; the cancelled header shows a red "cancelled"
                // label.
                if (collection.CollectionStatus == "Cancelled")
                {
                    header.Info_Two = new FieldInfo() { TextVal = StringResource.cancelled, TextColor = ColorHelper.RedHexD40918 };
                }

                var addressFrom = MyHistoryHelper.CollectionFromAddressWithLineBreaks(collection);

                TransactionExpandableListItem childData = new TransactionExpandableListItem()
                {
                    AddressFrom = addressFrom
                };

                // Amend and cancel are offered only before the cut-off time and while the status
                // is none of Collected, Cancelled, Pending or Processing.
                var shouldShowCancellationAction = !MyHistoryHelper.HasCollectionReachedCutOffTime(collection) && collection.CollectionStatus != "Collected" && collection.CollectionStatus != "Cancelled" 
                    && collection.CollectionStatus != "Pending" && collection.CollectionStatus != "Processing";

                List<ExpandableAction> exList = new List<ExpandableAction>();
                if (shouldShowCancellationAction)
                {
                    var amendCollection = new ExpandableAction()
                    {
                        ActionName = StringResource.amend_collection_lc,
                        Action = trackEventListenerForAmendCollection
                    };

                    exList.Add(amendCollection);

                    var cancelCollection = new ExpandableAction()
                    {
                        ActionName = StringResource.cancel_collection,
                        Action = () =>
                        {
                            TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.CancelCollectionEvent);
                            TealiumHelper.TrackView(activity.Application, TealiumViewType.PurchaseHistoryCancelCollectionDialog);

                            // The charge setting is read at tap time and chooses both the message
                            // and the negative button label. A hyperlink to the charge page is
                            // added only when charges are enabled.
                            var isCancellationChargeEnabled = LorviTraGeneralSettingsManager.Instance.EnableCancelCollectionCharge;
                            var messageResSectionOne = isCancellationChargeEnabled ? StringResource.for_some_parcels_ : StringResource.you_will_still_;

                            var tooltipDialog = new TooltipDialog(activity,
                                 StringResource.are_you_sure_you_want_to_cancel_your_collection,
                                 messageResSectionOne,
                                 isCancellationChargeEnabled 
                                    ? HyperlinkHelper.Create(messageResSectionOne, StringResource.here,
                                    () => LinkHelper.OpenUrl(activity, UrlStringResource.cancel_collection_charge))
                                    : null);

                            // The collection is put in the cache before the cancel request so the
                            // activity's callback can find which one was cancelled.
                            tooltipDialog.AddPositiveButton(activity, StringResource.confirm, () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application, TealiumViewType.PurchaseHistoryCancelCollectionDialog.CancelCollectionEvent);
                                TransactionHistoryCache.Instance.SelectedCollection = collection;
                                CancelCollectionNetworkCall(collection);
                            });

                            tooltipDialog.AddNegativeButton(activity, isCancellationChargeEnabled ? StringResource.keep_collection : StringResource.back,
                            () =>
                            {
                                TealiumHelper.TrackEvent(activity.Application,
                                                         TealiumViewType.PurchaseHistoryCancelCollectionDialog.BackEvent);
                            });

                            tooltipDialog.Show();
                        }
                    };
                    exList.Add(cancelCollection);
                }

                // Calendar entry is offered before the cut-off time for any status except
                // Cancelled, so a collected or pending collection still gets it.
                if (!MyHistoryHelper.HasCollectionReachedCutOffTime(collection) && collection.CollectionStatus != "Cancelled")
                {
                    ExpandableAction addTocalender = new ExpandableAction()
                    {
                        ActionName = StringResource.add_to_calendar,
                        Action = () =>
                        {

                            TealiumHelper.TrackEvent(activity.Application, _tealiumViewTypePurchaseHistoryOrderDetails.AddToCalendarEvent);

                            // Opens the system calendar's insert screen as an all-day event that
                            // starts at the collection time, given in Unix milliseconds.
                            Intent intent = new Intent(Intent.ActionInsert);
                            intent.SetData(Events.ContentUri);
                            intent.PutExtra("beginTime", CurrentTimeMillis(collection.CollectionDateTime));
                            intent.PutExtra("allDay", true);
                            // The collection label and id are joined with " - ", as in "<label> -
                            // <id>".
                            intent.PutExtra("id", string.Format("{0} - {1}", StringResource.selvetor_collection, collection.CollectionId));
                            activity.StartActivity(intent);

                        }
                    };
                    exList.Add(addTocalender);
                }

                childData.Actions = exList;

                list.Add(new TransactionHistoryExpandabeData() { Id = ID++, Headers = header, DataChild = childData });
            }

            // A stamp upgrade's only action is a refund, which opens an external URL instead of
            // sending a request.
            foreach (var stampEnhancement in transactionParam.StampEnhancements)
            {
                var header = new TransactionExpandableGroupHeader()
                {
                    Title = StringResource.stamp_upgrade,
                    Subtitle = SendAnItemHelper.FormatPackageFormatIdentifier(stampEnhancement.StampEnhancementType),
                    Price_Total = MyHistoryHelper.GetPrice(stampEnhancement)
                };

                var addressFrom = MyHistoryHelper.StampEnhancementFromAddressWithLineBreaks(stampEnhancement.SenderAddress);
                var addressTo = MyHistoryHelper.StampEnhancementToAddressWithLineBreaks(stampEnhancement.RecipientAddress);

                var childData = new TransactionExpandableListItem()
                {
                    AddressFrom = addressFrom,
                    AddressTo = addressTo
                };

                var expandableActions = new List<ExpandableAction>();

                var requestRefundAction = new ExpandableAction()
                {
                    ActionName = StringResource.request_refund,
                    Action = () => LinkHelper.OpenUrl(activity, PennyBlackUrl.GetStampEnhancementUrl())
                };

                expandableActions.Add(requestRefundAction);

                childData.Actions = expandableActions;

                list.Add(new TransactionHistoryExpandabeData()
                {
                    Id = ID++,
                    Headers = header,
                    DataChild = childData
                });
            }

            return list;
        }
        
        /// <summary>
        /// Sends a cancel request with the collection id. The reply goes to the activity, cast to
        /// the matching callback type; the cast gives null if the activity does not implement it.
        /// </summary>
        public void CancelCollectionNetworkCall(Collection collection)
        {
            new HttpClientRequestConsumerCollectionsCancel(activity as INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>,
                BaseHelper.CreateHttpHelperModel(activity, keychain.GetKeyChainValue("Consumer Collections").Key))
                .StartRequest_CancelCollection(collection.CollectionId);
        }

        /// <summary>
        /// Fetches the refund reasons only; the chosen shipment and collection are already in
        /// TransactionHistoryCache and are handled by the activity's callback.
        /// </summary>
        public void RefundNetworkCall()
        {
            new HttpClientRequestRefundReasons(activity as INetworkAndHttpClient<RefundReasonsResponseModel>,
                BaseHelper.CreateHttpHelperModel(activity, keychain.GetKeyChainValue("Send an item").Key))
                .Get_Reasons();
        }

        /// <summary>
        /// Requests the label by shipment identifier and uses the "Send an item" key, as the QR
        /// code and refund requests do.
        /// </summary>
        public void ShipmentLabelNetworkCall(Shipment shipment)
        {
            new HttpClientRequestSendAnItemShipmentLabel(activity as INetworkAndHttpClient<SendAnItemShipmentLabelModel>,
                BaseHelper.CreateHttpHelperModel(activity, keychain.GetKeyChainValue("Send an item").Key))
                .StartShipmentLabel(shipment.ShipmentIdentifier);
        }

        public void QrCodeNetworkCall(Shipment shipment)
        {
            new HttpClientRequestSendAnItemShipmentQRCode(activity as INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>,
                BaseHelper.CreateHttpHelperModel(activity, keychain.GetKeyChainValue("Send an item").Key))
                .StartShipmentQRCode(shipment.ShipmentIdentifier);
        }

        /// <summary>
        /// Resolves proof of posting in three steps. A locally stored PDF opens the certificate
        /// screen at once. Otherwise an entry in the activity's cached history triggers a request:
        /// by tracking number when that entry has no 2D barcode, or by indicia id plus the decoded
        /// barcode data when it has one. If neither source matches, the method does nothing beyond
        /// setting the selected shipment.
        /// </summary>
        public void EpopNetworkRequest(Shipment shipment)
        {
            var proofOfpPostage = TryGetTempEpopFile(shipment);
            TransactionHistoryCache.Instance.SelectedShipment = shipment;

            if (proofOfpPostage?.PdfBytes != null)
            {
                GoToEpopCertificatePage(proofOfpPostage.ReferenceNumber, proofOfpPostage.PdfBytes);
                return;
            }

            var epopCashedHistory = MyHistoryHelper.Find((activity as OrderHistoryResultActivity)?.ProofOfPostageHistory, shipment);
            
            if (epopCashedHistory != null)
            {
                var caller = activity as INetworkAndHttpClient<EpopModel>;

                if (string.IsNullOrWhiteSpace(epopCashedHistory.Label2DBarcode))
                {
                    // The reference number sent is kept in the cache so the response handler can
                    // match it.
                    TransactionHistoryCache.Instance.SelectedEpopReferenceNumber = MyHistoryHelper.GetTrackingNumber(shipment);
                    new HttpClientRequestEPop(caller, BaseHelper.CreateHttpHelperModel(activity,
                    keychain.GetKeyChainValue("Services Near Me").Key))
                    .StartRequestEpop(TransactionHistoryCache.Instance.SelectedEpopReferenceNumber);
                }
                else
                {
                    TransactionHistoryCache.Instance.SelectedEpopReferenceNumber = MyHistoryHelper.GetIndiciaId(shipment);
                    // The barcode content is decoded locally and sent with the indicia id, so this
                    // request does not use the tracking number.
                    var barcodeData = BarcodeHelper.GetDataFrom2DBarcode(epopCashedHistory?.Label2DBarcode);
                    new HttpClientRequestEPop(caller, BaseHelper.CreateHttpHelperModel(activity,
                    keychain.GetKeyChainValue("Services Near Me").Key))
                    .StartRequestEpopWithoutStoreFeeder(TransactionHistoryCache.Instance.SelectedEpopReferenceNumber, barcodeData);
                }
            }

        }

        /// <summary>
        /// The PDF bytes travel to the next screen as serialized JSON in the intent, not as a file
        /// path.
        /// </summary>
        private void GoToEpopCertificatePage(string mailPieceId, byte[] pdfBytes)
        {
            var intent = new Intent(activity, typeof(ProofOfPostingTemporaryActivity));
            intent.PutExtra("key_proof_of_postage_mail_piece_id", mailPieceId);
            intent.PutExtra("key_proof_of_postage_pdf_bytes", JsonHelper.Serialize(pdfBytes));
            // If the activity is not a BaseActivity, the home page footer type is used, and the
            // transition has no animation.
            TransitionHelper.StartActivity(activity, intent, (activity as BaseActivity)?.thisViewType ?? Library.SelveTor.Portable.Enums.FooterViewType.HomePageContainer, TransitionAnimationType.None);
        }

        /// <summary>
        /// Unix epoch in UTC, the base for the calendar's millisecond timestamps.
        /// </summary>
        static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Converts to UTC before subtracting, so a local time is shifted by its offset. For
        /// example, 1970-01-02 00:00 UTC gives 86,400,000.
        /// </summary>
        public static long CurrentTimeMillis(DateTime date)
        {
            return (long)(date.ToUniversalTime() - Jan1st1970).TotalMilliseconds;
        }

        /// <summary>
        /// Looks up a saved proof of postage by the first package's tracking number, then by its
        /// indicia id, and returns the first one found. It returns null when there are no packages
        /// or neither lookup matches; only the first package is checked.
        /// </summary>
        private ProofsOfPostageModel TryGetTempEpopFile(Shipment shipment)
        {
            var ListProofOfpPostage = new List<ProofsOfPostageModel>();
            List<ShipmentPackage> premiumPackages = shipment.Packages;

            if (premiumPackages != null && premiumPackages.Count > 0)
            {
                var trackingNumber = premiumPackages[0]?.TrackingNumber;
                var indiciaId = premiumPackages[0]?.IndiciaId;

                ListProofOfpPostage.Add(proofOfPostageService.GetItem(trackingNumber));
                ListProofOfpPostage.Add(proofOfPostageService.GetItem(indiciaId));
            }

            // FirstOrDefault with a null check keeps the tracking-number match ahead of the
            // indicia-id match.
            return ListProofOfpPostage.FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// Replaces the card data and redraws every row. The list must follow the shipment,
        /// collection, stamp order that OnBindViewHolder indexes by position.
        /// </summary>
        public void Update(List<TransactionHistoryExpandabeData> listUpdatedData)
        {
            listChildData = listUpdatedData;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns false once any non-cancelled collection's first item has a barcode equal to the
        /// tracking number or the indicia id; only Items[0] is compared, and collections with no
        /// items are skipped.
        /// </summary>
        private bool IsArrangeCollectionRequired(string trackingNum, string IndiciaID)
        {
            var bol = true;
            if (transaction.Collections != null)
            {
                foreach (Collection collection in transaction.Collections)
                {
                    if (collection.Items != null && collection.Items.Count > 0)
                    {
                        // Each side pairs a barcode match with the not-cancelled check, so a
                        // cancelled collection never stops a new one from being arranged.
                        if ((collection.Items[0].ItemBarcodeId == trackingNum)
                            && collection.CollectionStatus != MyHistoryHelper.CollectionCancelledStatus
                            || (collection.Items[0].ItemBarcodeId == IndiciaID)
                            && collection.CollectionStatus != MyHistoryHelper.CollectionCancelledStatus)
                        { bol = false; break; }
                    }
                }
            }
            return bol;
        }

        /// <summary>
        /// Unlike IsArrangeCollectionRequired, this checks every item in each collection. It
        /// returns the first non-cancelled collection holding the tracking number or the indicia
        /// id, or null.
        /// </summary>
        private Collection DoesShipmentHaveACollection(string trackingNum, string indiciaId)
        {
            if (transaction.Collections != null)
            {
                foreach (Collection collection in transaction.Collections)
                {
                    if (collection != null)
                    {
                        var hasMatchingBarcode = collection.Items.Exists((Item x) =>
                            x.ItemBarcodeId == trackingNum
                            || x.ItemBarcodeId == indiciaId);

                        if (hasMatchingBarcode && collection.CollectionStatus != MyHistoryHelper.CollectionCancelledStatus)
                        {
                            return collection;
                        }
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// True as soon as one collection is not cancelled; false for a null or empty list or when
        /// all collections are cancelled.
        /// </summary>
        private bool DoesTransactionContainAnyVaildCollections()
        {
            var transactionContainsVaildCollection = false;

            if (transaction.Collections != null)
            {

                foreach (Collection collection in transaction.Collections)
                {
                    if (collection.CollectionStatus != MyHistoryHelper.CollectionCancelledStatus)
                    {
                        transactionContainsVaildCollection = true;
                        break;
                    }
                }
            }

            return transactionContainsVaildCollection;
        }

    }
}
