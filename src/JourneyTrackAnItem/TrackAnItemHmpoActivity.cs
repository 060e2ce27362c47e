/*
 * Lists the documents of a passport application from a model passed as JSON in the intent, with
 * the application number in the header. Tapping a row stores the chosen document, sets the static
 * isFromHmpo and HmpoDocumentType, and starts tracking through the base class with that document's
 * tracking id. The base calls back into the overrides here: StartTrackingRequestAsync for the
 * events, GetTrackingNumber for the current id, and HandleFailedTrackingRequest. That handler
 * sends a no-tracking-available error to the untracked item screen and offers a retry for anything
 * else. OnDestroy resets both static values.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.Errors;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// The documents sent under a passport application number. Tapping one tracks it; its result
    /// names the kind of document (isFromHmpo, HmpoDocumentType) instead of the service.
    /// </summary>
    [Activity]
    public class TrackAnItemHmpoActivity : TrackAnItemBaseActivity, IRecyclerViewButtonClick
    {
        public const string KeyTrackingNumber = "key_tracking_number";
        public const string KeyHmpoModel = "key_hmpo_model";

        /// <summary>
        /// Static, so any code can read it while this activity lives. It is set on each row tap and
        /// reset only in OnDestroy.
        /// </summary>
        public static bool isFromHmpo;
        public static string HmpoDocumentType;

        private TrackAnItemHmpoResultAdapter adapter;
        private TrackingHmpoDetailsModel selectedDocument;

        protected override int ContentViewId => Resource.Layout.activity_track_an_item_hmpo;

        public override TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// Evaluated on each use, so it follows the login state and the edge server setting as they
        /// are when a request starts.
        /// </summary>
        private static bool ProtectedJourney => CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser;

        protected override void AddBody()
        {
            // The base tracking flow uses ConnectionManager for events; _hmpoConnectionManager
            // serves StartTrackingValidatePanNumberAsync.
            ConnectionManager = new TrackConnectionManager(this);
            _hmpoConnectionManager = new HmpoConnectionManager(this);
            // A missing or unreadable extra gives a null model; the null-conditional below then
            // hands the adapter a null list.
            var model = JsonHelper.Deserialize<TrackingHmpoApiModel>(Intent.GetStringExtra(KeyHmpoModel));

            FindViewById<TextviewPrimary>(Resource.Id.tv_title).Text = StringResource.hm_passport_office_;
            FindViewById<TextviewPrimary>(Resource.Id.tv_pan_number).Text = Intent.GetStringExtra(KeyTrackingNumber);
            // Guests get the guest footer and signed-in users the regular one with the delete view
            // hidden. Each branch hides the other footer's root.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                FindViewById(Resource.Id.footer).Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, FooterViewType.GuestTrackAnItem);
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.ll_rl_layout_guestFooter).Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.tv_delete).Visibility = ViewStates.Gone;
                footer = new Footer(this, FooterViewType.TrackAnItem);
            }

            adapter = new TrackAnItemHmpoResultAdapter(this, this);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view_documents);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);
            adapter.UpdateModelList(model?.Documents);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            adapter?.FreeMemoryLeaks();
            isFromHmpo = false;
            HmpoDocumentType = null;
        }

        public async void ButtonClick(int viewTypeId, string[] payload)
        {
            // Only taps on a document row count. The first payload entry must be the row position
            // as text, so "2" selects the third row.
            if (viewTypeId != Resource.Id.linear_layout_hmpo_recently || payload == null || !int.TryParse(payload[0], out var position))
            {
                return;
            }
            // Stored before tracking so that GetTrackingNumber, the no-tracking path and the retry
            // all use this document's id.
            selectedDocument = adapter.GetMailPiecesModelByPosition(position);
            isFromHmpo = true;
            HmpoDocumentType = selectedDocument?.DocumentType;
            await TrackAnItemAsync(selectedDocument?.TrackingId, ProtectedJourney);
        }

        protected override string GetTrackingNumber() => selectedDocument?.TrackingId;

        protected override void SetInputErrorMode()
        {
            adapter.SetErrorLoadingString(StringResource.we_dont_seem_to_recognize_this_tracking_code_);
        }

        protected override void ClearTrackingNumber()
        {
            selectedDocument = null;
        }

        /// <summary>
        /// Passes null as the second argument, where the result screen passes a postcode, so no
        /// postcode goes with this request.
        /// </summary>
        protected override async Task StartTrackingRequestAsync(string referenceNumber, bool protectedJourney = false)
        {
            await ConnectionManager.StartTrackingRequestAsync(referenceNumber, null, protectedJourney);
        }

        protected override async Task StartTrackingValidatePanNumberAsync(string referenceNumber)
        {
            await _hmpoConnectionManager.StartHmpoValidatePanNumbertAsync(referenceNumber, ProtectedJourney);
        }

        /// <summary>
        /// Returns the events model unchanged for the base to display.
        /// </summary>
        protected override TrackingEventsApiModel HandleSuccessTrackingResult(TrackingEventsApiModel model) => model;

        /// <summary>A document with no tracking yet opens the untracked item screen; other failures can be tried again.</summary>
        protected override void HandleFailedTrackingRequest(NetworkError model)
        {
            // The id and error code are recorded locally before the untracked item screen opens
            // with the server's message. Its result comes back under TrackAnItemResultResultCode.
            if (TealiumTrackAnItemError.Network.IsNoTrackingAvailable(model.TealiumErrorCode))
            {
                new SqlNoTrackingAvailable().InsertEntry(selectedDocument?.TrackingId, model.ErrorCode);
                var intent = new Intent(this, typeof(TrackAnItemSqlResultActivity));
                intent.PutExtra(TrackAnItemSqlResultActivity.KeyTrackingNumber, selectedDocument?.TrackingId);
                intent.PutExtra(TrackAnItemSqlResultActivity.KeyMessage, model.Message);
                TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, thisViewType, TransitionAnimationType.None);
                return;
            }
            var dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_while_retrieving_your_tracking_details);
            // The retry reads selectedDocument when pressed, so it tracks whichever document is
            // selected at that moment.
            dialog.AddPositiveButton(this, StringResource.try_again, async () => await TrackAnItemAsync(selectedDocument?.TrackingId, ProtectedJourney));
            dialog.AddNegativeButton(this, StringResource.cancel, null);
            dialog.Show();
        }
    }
}
