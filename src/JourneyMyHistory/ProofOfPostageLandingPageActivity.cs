/*
 * Lists proof-of-posting entries from the local SqlProofsOfPostage store and opens their
 * certificates. OnCreate shows the stored list and then, for a signed-in user, asks for the
 * account's history; a success merges it into the store and redraws the list, and either outcome
 * then opens the item named by a deferred link, if there is one. An anonymous user gets no
 * request, and the deferred item opens straight away. A certificate comes from stored PDF bytes
 * when present, otherwise from an ePOP request whose result goes to TransactionHistoryManager; a
 * failed request gets a retry for the same item.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// Proof of posting: the items posted, as kept on the phone and brought up to date from the
    /// account's history. A row opens its certificate; a link or push message naming an item
    /// (deferred_link_epop_reference_number_key) opens that item's certificate once the list is loaded.
    /// </summary>
    [Activity]
    public class ProofOfPostageLandingPageActivity : BaseActivity, INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>, INetworkAndHttpClient<EpopModel>
    {
        public const string DeferredLinkEpopReferenceNumberKey = "deferred_link_epop_reference_number_key";

        private readonly SqlProofsOfPostage sqlProofsOfPostage = new SqlProofsOfPostage();
        private readonly KeyChainHelper keychain = new KeyChainHelper();
        /// <summary>
        /// Holds the linked reference until the list is ready; OpenDeferredCertificate clears it so
        /// the certificate opens only once.
        /// </summary>
        private string deferredReferenceNumber;
        private ProofOfPostageHistoryAdapter adapter;
        private RecyclerView recyclerView;
        private TextviewPrimary emptyMessage;
        private TransactionHistoryManager transactionHistoryManager;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.ProofOfPosting_LandingPage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_proof_of_postage_landing_page);

            if (IntentHelper.ContainsKey(Intent, DeferredLinkEpopReferenceNumberKey))
            {
                deferredReferenceNumber = Intent.GetStringExtra(DeferredLinkEpopReferenceNumberKey);
                IntentHelper.ClearKey(Intent, DeferredLinkEpopReferenceNumberKey);
            }

            new CustomToolbar(this, StringResource.proof_of_posting, onBackClick: OnBackClicked);
            footer = new Footer(this, thisViewType);
            transactionHistoryManager = new TransactionHistoryManager(this);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_proof_of_posting_info), StringResource.your_proof_of_posting_certificates_, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            emptyMessage = FindViewById<TextviewPrimary>(Resource.Id.tv_no_proof_of_posting);
            FontHelper.SetStyle(this, emptyMessage, StringResource.you_have_no_proof_of_posting_yet, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view_proof_of_posting);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            // The three callbacks handle a row's certificate, delete and track actions.
            adapter = new ProofOfPostageHistoryAdapter(sqlProofsOfPostage.GetHistory(), OpenCertificate, DeleteEntry, TrackEntry);
            recyclerView.SetAdapter(adapter);
            UpdateEmptyMessage();

            if (LoginTokenHelper.IsAnonymousUser)
            {
                OpenDeferredCertificate();
                return;
            }
            // The activity passes itself as the client, so the response comes back through its
            // INetworkAndHttpClient methods.
            new HttpClientRequestProofsOfPostageHistory(this, BaseHelper.CreateHttpHelperModel(this), null).GetProofsOfPostageHistory();
        }

        private void ShowHistory()
        {
            adapter.UpdateList(sqlProofsOfPostage.GetHistory());
            UpdateEmptyMessage();
        }

        private void UpdateEmptyMessage()
        {
            // With no rows the message replaces the list; otherwise the list shows.
            bool empty = adapter.ItemCount == 0;
            emptyMessage.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
            recyclerView.Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// The item named by the link, as the list knows it, or by its reference alone.
        /// </summary>
        private void OpenDeferredCertificate()
        {
            if (string.IsNullOrWhiteSpace(deferredReferenceNumber))
            {
                return;
            }
            // The reference is copied and cleared before opening, so a second call, from the other
            // history callback or a later one, finds nothing to open.
            var reference = deferredReferenceNumber;
            deferredReferenceNumber = null;
            OpenCertificate(Entry(reference));
        }

        private ProofsOfPostageHistoryEntryModel Entry(string reference) =>
            sqlProofsOfPostage.GetHistory().FirstOrDefault(x => x.MailPieceId == reference) ?? new ProofsOfPostageHistoryEntryModel { MailPieceId = reference };

        /// <summary>
        /// A certificate kept on the phone opens at once; otherwise it is asked for, by tracking
        /// number or, for a label with a 2D barcode, by indicia id with the barcode's data.
        /// </summary>
        private void OpenCertificate(ProofsOfPostageHistoryEntryModel entry)
        {
            // A null entry opens nothing and is not tracked.
            if (entry == null)
            {
                return;
            }
            TealiumHelper.TrackEvent(Application, TealiumViewType.ProofOfPosting_LandingPage.ViewProofOfPostageEvent);
            // Cached so that a failed request can retry for the same item.
            TransactionHistoryCache.Instance.SelectedEpopReferenceNumber = entry.MailPieceId;
            var stored = sqlProofsOfPostage.GetItem(entry.MailPieceId);
            // Stored bytes are passed to the manager as if the server had sent them, and no
            // request is made.
            if (stored?.PdfBytes != null)
            {
                transactionHistoryManager.HandleEpopSuccess(new EpopModel { ReferenceNumber = stored.ReferenceNumber, PdfBytes = stored.PdfBytes });
                return;
            }
            // The request's helper model uses the key stored under the Services Near Me keychain
            // entry.
            var request = new HttpClientRequestEPop(this, BaseHelper.CreateHttpHelperModel(this, keychain.GetKeyChainValue("Services Near Me").Key));
            if (string.IsNullOrWhiteSpace(entry.Label2DBarcode))
            {
                request.StartRequestEpop(entry.MailPieceId);
            }
            else
            {
                // BarcodeHelper reads the data from the label's 2D barcode, which is sent along
                // with the mail piece id.
                request.StartRequestEpopWithoutStoreFeeder(entry.MailPieceId, BarcodeHelper.GetDataFrom2DBarcode(entry.Label2DBarcode));
            }
        }

        private void DeleteEntry(ProofsOfPostageHistoryEntryModel entry, int position)
        {
            var dialog = new TooltipDialog(this, StringResource.delete, StringResource.are_you_sure_you_want_to_delete_this_proof_of_posting);
            dialog.AddPositiveButton(this, StringResource.delete, () =>
            {
                // The empty message is refreshed after the removal, so deleting the last row shows
                // it.
                adapter.DeleteRow(entry);
                UpdateEmptyMessage();
            });
            dialog.AddNegativeButton(this, StringResource.cancel);
            dialog.Show();
        }

        private void TrackEntry(ProofsOfPostageHistoryEntryModel entry)
        {
            var intent = new Intent(this, typeof(TrackAnItemActivity));
            // The track screen receives the mail piece id under tracking_number; a null entry
            // sends null.
            intent.PutExtra("tracking_number", entry?.MailPieceId);
            TransitionHelper.StartActivity(this, intent, thisViewType);
        }

        void INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>.Success(List<ProofsOfPostageHistoryEntryModel> history)
        {
            if (history != null)
            {
                // A null history skips the merge, but the list is still redrawn from the store.
                sqlProofsOfPostage.SynchroniseWithLorviTraHistory(history);
            }
            ShowHistory();
            // Opened after the redraw, so a linked item that the merge just added is found with
            // its details.
            OpenDeferredCertificate();
        }

        /// <summary>
        /// Without the account's history the list stays as kept on the phone.
        /// </summary>
        void INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>.FailedNetwork(NetworkError model) => OpenDeferredCertificate();

        /// <summary>
        /// A fetched certificate goes to the same manager method as a stored one.
        /// </summary>
        void INetworkAndHttpClient<EpopModel>.Success(EpopModel model) => transactionHistoryManager.HandleEpopSuccess(model);

        void INetworkAndHttpClient<EpopModel>.FailedNetwork(NetworkError model)
        {
            // Read now, so the retry opens this item even if another one is selected before it
            // runs.
            var reference = TransactionHistoryCache.Instance.SelectedEpopReferenceNumber;
            transactionHistoryManager.HandleEpopFail(model, () => OpenCertificate(Entry(reference)));
        }
    }
}
