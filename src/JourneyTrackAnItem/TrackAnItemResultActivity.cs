/*
 * Shows one item's tracking result from a MailPieces passed as JSON and handles every action
 * started from it. OnCreate fills the adapter, then loads proof of delivery with one request per
 * link (signature, safe place). Each request's Success or FailedNetwork adds an entry to the
 * shared proofs list and reveals the proof option. Row taps arrive in ButtonClick, which opens
 * sheets or other screens. A postcode check reuses the events request, and its Success stores the
 * returned footer and loads the proofs again. Sharing stores a DownloadInfo on the view model and
 * hosts a print card fragment that returns a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.TrackAnItem;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.RecycleView.Adapter;
using static SelveTor.Droid.RecycleView.Adapter.TrackAnItemResultAdapter;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// The tracking result of one item: its status and events, its name (saved to the account
    /// for signed-in users), its options and its proof of delivery. A guest verifies the
    /// postcode before the proof of delivery is fetched. The edited name goes back to the
    /// caller under KeyRefreshAlias.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class TrackAnItemResultActivity : BaseActivity, IRecyclerViewButtonClick, ITrackingResultInfoActions, IBottomSheetDialogContent,
        INetworkAndHttpClient<TrackingEventsApiModel>, INetworkAndHttpClient<TrackingSignatureApiModel>, INetworkAndHttpClient<TrackingSafePlaceApiModel>,
        INetworkAndHttpClient<TrackingHistoryApiModel>, INetworkAndHttpClient<AnonLoginResultModel>
    {
        public const string KeyMailPieces = "key_mail_pieces";
        public const string KeyIntegrationFooter = "key_integration_footer";
        public const string KeyRefreshAlias = "key_refresh_alias";

        public IntegrationFooter integrationFooter;

        /// <summary>
        /// Set just before DeliveryInfoFragment is shown, because that fragment reads it from its
        /// host. It stays null until the more info option is used.
        /// </summary>
        public BottomSheetDialogContent BottomSheetInfoData { get; set; }

        public override TealiumViewType ViewToTrackOnRender => LoginTokenHelper.IsAnonymousUser
            ? (IsPostcodeVerificationNeeded ? TealiumViewType.Anon_TrackAnItemResultHidePod : TealiumViewType.Anon_TrackAnItemResultShowPod)
            : TealiumViewType.TrackAnItem_Result;

        private MailPieces mailPieces;
        private TrackAnItemResultAdapter adapter;
        private TrackConnectionManager connectionManager;
        private TrackItemResultViewModel viewModel;
        /// <summary>
        /// Kept from the signature response and stays null when no signature arrived. ShareProof
        /// copies its recipient and time for either kind of proof.
        /// </summary>
        private TrackingSignatureApiModel signature;
        /// <summary>
        /// Stays null until a name is saved, and is returned to the caller as it is.
        /// </summary>
        private AliasInfo aliasInfo;
        /// <summary>
        /// Shared by reference with ProofOfDeliveryFragment and filled by the proof callbacks. It
        /// is cleared before each load, so a reload replaces the entries.
        /// </summary>
        private readonly List<ProofOfDeliveryInfo> proofs = new List<ProofOfDeliveryInfo>();
        /// <summary>
        /// Set for the duration of a postcode check; the events success clears it, so it is called
        /// once per successful check.
        /// </summary>
        private Action<bool, TrackItemResultViewModel, string, string, string, bool> verifyPostcodeCallback;

        private bool ProtectedJourney => CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser;

        /// <summary>
        /// A guest sees proof of delivery only after the server accepted the item's postcode;
        /// without a footer (opened from another journey) the check is still needed.
        /// </summary>
        private bool IsPostcodeVerificationNeeded => LoginTokenHelper.IsAnonymousUser
            && (integrationFooter == null || TrackingHelper.IsPostcodeVerificationRequired(integrationFooter));

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_track_an_item_result);

            // Missing intent data gives an empty MailPieces and Summary, so later reads such as
            // Summary.ProductName need no null checks.
            mailPieces = JsonHelper.Deserialize<MailPieces>(Intent.GetStringExtra(KeyMailPieces)) ?? new MailPieces();
            mailPieces.Summary ??= new Summary();
            integrationFooter = JsonHelper.Deserialize<IntegrationFooter>(Intent.GetStringExtra(KeyIntegrationFooter));
            // A ViewModel obtained through ViewModelProvider survives configuration changes, so
            // the DownloadInfo set for sharing outlives a rotation.
            viewModel = new ViewModelProvider(this).Get(Java.Lang.Class.FromType(typeof(TrackItemResultViewModel))) as TrackItemResultViewModel;
            connectionManager = new TrackConnectionManager(this);

            new CustomToolbar(this, StringResource.track, null, null, false, OnBackClicked);
            var guestFooterRoot = FindViewById<LinearLayout>(Resource.Id.ll_rl_layout_guestFooter);
            if (LoginTokenHelper.IsAnonymousUser)
            {
                FindViewById(Resource.Id.footer).Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, FooterViewType.GuestTrackAnItem);
            }
            else
            {
                guestFooterRoot.Visibility = ViewStates.Gone;
                footer = new Footer(this, FooterViewType.Track);
            }

            adapter = new TrackAnItemResultAdapter(this, this, !LoginTokenHelper.IsAnonymousUser, ShowGreenCredentials, ShowDogAwareness);
            adapter.UpdateMailPiecesModel(mailPieces);
            adapter.UpdateAliasNameString(mailPieces.Alias ?? string.Empty);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view_result);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);

            // Runs after the adapter is set, because the proof callbacks update it.
            await LoadProofOfDeliveryAsync();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            adapter?.FreeMemoryLeaks();
            connectionManager = null;
        }

        public override void OnBackClicked()
        {
            var intent = new Intent();
            intent.PutExtra(KeyRefreshAlias, JsonHelper.Serialize(aliasInfo));
            SetResult(Result.Ok, intent);
            base.OnBackClicked();
        }

        /// <summary>
        /// A delivered item's links say which proofs exist. A guest who still has to verify the
        /// postcode only gets the option, which opens the postcode check.
        /// </summary>
        private async System.Threading.Tasks.Task LoadProofOfDeliveryAsync()
        {
            // Without either link nothing is fetched and the proof option is not revealed here.
            if (mailPieces.Links?.Signature == null && mailPieces.Links?.SafePlace == null)
            {
                return;
            }
            // The button is shown without fetching; tapping it reaches ButtonClick, which opens
            // VerifyPostcodeFragment.
            if (IsPostcodeVerificationNeeded)
            {
                adapter.DisplayDeliveryProofButton();
                return;
            }
            // Emptied before fetching, so a reload after a postcode check or from the error icon
            // does not list proofs twice.
            proofs.Clear();
            if (mailPieces.Links.Signature != null)
            {
                await connectionManager.StartTrackingSignatureRequestAsync(mailPieces.MailPieceId, ProtectedJourney);
            }
            if (mailPieces.Links.SafePlace != null)
            {
                // The safe place is fetched by its link's Href, while the signature is fetched by
                // the item's id.
                await connectionManager.StartTrackingSafePlaceRequestAsync(mailPieces.Links.SafePlace.Href, ProtectedJourney);
            }
        }

        /// <summary>
        /// Checks the postcode with the server (an events request with it). The callback gets the
        /// server's message on failure; once the attempts are used up it also closes the sheet.
        /// </summary>
        public async void VerifyPostcode(string postcode, Action<bool, TrackItemResultViewModel, string, string, string, bool> callback)
        {
            verifyPostcodeCallback = callback;
            // The postcode goes as the second argument of the events request. The answer arrives
            // in the TrackingEventsApiModel callbacks, which call the stored callback.
            await connectionManager.StartTrackingRequestAsync(mailPieces.MailPieceId, postcode, ProtectedJourney);
        }

        public async void ButtonClick(int viewTypeId, string[] payload)
        {
            switch (viewTypeId)
            {
                // The same option opens the postcode check or the proofs, depending on
                // IsPostcodeVerificationNeeded at the time of the tap.
                case (int)TrackAnItemResultOptions.ProofOfDelivery:
                    if (IsPostcodeVerificationNeeded)
                    {
                        new VerifyPostcodeFragment().Show(SupportFragmentManager, nameof(VerifyPostcodeFragment));
                    }
                    else
                    {
                        new ProofOfDeliveryFragment(proofs, ShareProof).Show(SupportFragmentManager, nameof(ProofOfDeliveryFragment));
                    }
                    break;
                case (int)TrackAnItemResultOptions.MoreInfo:
                    // Filled from the item's summary right before the sheet reads it. An empty
                    // summary leaves both fields null, and DeliveryInfoFragment then shows its
                    // first or second class text.
                    BottomSheetInfoData = new BottomSheetDialogContent { Title = mailPieces.Summary.ProductName, Message = mailPieces.Summary.SummaryLine };
                    new DeliveryInfoFragment().Show(SupportFragmentManager, nameof(DeliveryInfoFragment));
                    break;
                case (int)TrackAnItemResultOptions.HowWasYourDelivery:
                    TransitionHelper.StartActivity<DeliveryFeedbackActivity>(this, thisViewType, TransitionAnimationType.None);
                    break;
                case (int)TrackAnItemResultOptions.DeliveryOptions:
                    var redelivery = new Intent(this, typeof(RedeliveryInflightConfirmPostcodeActivity));
                    redelivery.PutExtra(RedeliveryInflightConfirmPostcodeActivity.KeyReferenceNumber, mailPieces.MailPieceId);
                    TransitionHelper.StartActivity(this, redelivery, thisViewType, TransitionAnimationType.None);
                    break;
                case (int)TrackAnItemResultOptions.PayToFee:
                    var payAFee = new Intent(this, typeof(PayAFeeHybridActivity));
                    payAFee.PutExtra("tv_title", StringResource.pay_a_fee);
                    TransitionHelper.StartActivity(this, payAFee, thisViewType, TransitionAnimationType.None);
                    break;
                case Resource.Id.id_track_steps:
                    new TrackAnItemStatusFragment { _mailPieces = mailPieces }.Show(SupportFragmentManager, nameof(TrackAnItemStatusFragment));
                    break;
                case Resource.Id.id_view_live_tracking:
                    LinkHelper.OpenUrl(this, TrackingUrl.GetLiveTracking(mailPieces.MailPieceId));
                    break;
                case Resource.Id.id_edit_alias_name:
                    // The new name is the first payload entry; a missing payload clears the name.
                    UpdateAlias(payload?.FirstOrDefault() ?? string.Empty);
                    break;
                case Resource.Id.iv_error_reload:
                    await LoadProofOfDeliveryAsync();
                    break;
            }
        }

        /// <summary>Signed-in users' names are kept by the server; a guest's lasts for this screen.</summary>
        private void UpdateAlias(string alias)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                AliasSaved(alias);
                return;
            }
            // The response arrives in the TrackingHistoryApiModel callbacks, which either save the
            // name or show an error.
            var clientId = new KeyChainHelper().GetKeyChainValue("Tracking ClientId").Key;
            new HttpClientRequestTrackingHistory(this, BaseHelper.CreateHttpHelperModel(this, clientId)).StartRequestAlias(mailPieces.MailPieceId, alias);
        }

        /// <summary>
        /// Updates the item, the value sent back on leaving, and the displayed name together.
        /// </summary>
        private void AliasSaved(string alias)
        {
            mailPieces.Alias = alias;
            aliasInfo = new AliasInfo { MailPieceId = mailPieces.MailPieceId, Alias = alias };
            adapter.UpdateAliasNameString(alias);
        }

        private void ShowGreenCredentials()
        {
            new TrackAnItemGreenCredentialsFragment().Show(SupportFragmentManager, nameof(TrackAnItemGreenCredentialsFragment));
        }

        private void ShowDogAwareness()
        {
            new TrackAnItemDogAwarenessFragment().Show(SupportFragmentManager, nameof(TrackAnItemDogAwarenessFragment));
        }

        private void ShareProof(ProofOfDeliveryInfo proof)
        {
            // A proof counts as a signature when it carries SVG, and only the signature callback
            // sets ImageSvg.
            viewModel.DownloadInfo = new DownloadInfo
            {
                MailPieceId = mailPieces.MailPieceId,
                ProductName = mailPieces.Summary.ProductName,
                IsSignature = proof.ImageSvg != null,
                RecipientName = signature?.RecipientName,
                SignatureDateTime = signature?.SignatureDateTime,
                ImageSvg = proof.ImageSvg,
                ImageByte = proof.ImageByte,
                ImageBitmap = proof.ImageBitmap
            };
            ShowPrintSaveDialog();
        }

        /// <summary>
        /// Builds the printable card of the chosen proof off screen and shares its picture.
        /// </summary>
        public void ShowPrintSaveDialog()
        {
            var fragment = new PrintSaveDialogFragment();
            // When the card delivers its bitmap, the fragment is removed first and the picture
            // bytes are then shared under the item's id. CommitAllowingStateLoss lets the removal
            // go through even after the state has been saved.
            fragment.OnShareCallback = async (bitmap, info) =>
            {
                SupportFragmentManager.BeginTransaction().Remove(fragment).CommitAllowingStateLoss();
                await TrackingResultsPoDHelper.ShareContent(bitmap.ConvertBitmapToByteArray(), info.MailPieceId);
            };
            // Replace leaves at most one card fragment in the fl_print_save container.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fl_print_save, fragment).Commit();
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model)
        {
            // In this activity only VerifyPostcode sends an events request, so success means the
            // postcode was accepted. The new footer decides whether the check is still needed when
            // the proofs load again.
            integrationFooter = model?.IntegrationFooter;
            verifyPostcodeCallback?.Invoke(true, viewModel, null, null, null, false);
            verifyPostcodeCallback = null;
            _ = LoadProofOfDeliveryAsync();
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork(NetworkError model)
        {
            // HTTP 429 (Too Many Requests) is what marks the attempts as used up.
            var attemptsUsedUp = model.statusCode == HttpStatusCode.TooManyRequests;
            // Without an error code, the generic postcode message replaces the server text; the
            // same message fills both message arguments.
            var message = model.ErrorCode == null ? StringResource.something_went_wrong_we_cant_verify_your_postcode_ : model.Message;
            verifyPostcodeCallback?.Invoke(false, viewModel, message, message, model.Title, attemptsUsedUp);
        }

        void INetworkAndHttpClient<TrackingSignatureApiModel>.Success(TrackingSignatureApiModel model)
        {
            signature = model;
            proofs.Add(new ProofOfDeliveryInfo
            {
                Title = StringResource.signature,
                Subtitle = model.RecipientName,
                AdditionalInfo = FormatJsonModel.FormatDayDateHour2(model.SignatureDateTime),
                ImageSvg = model.Image,
                IsSharable = true
            });
            // Each arriving proof reveals the option, so it appears as soon as the first of the
            // two requests answers.
            adapter.DisplayDeliveryProofButton();
        }

        void INetworkAndHttpClient<TrackingSignatureApiModel>.FailedNetwork(NetworkError model) => ProofFailed(StringResource.signature, model);

        void INetworkAndHttpClient<TrackingSafePlaceApiModel>.Success(TrackingSafePlaceApiModel model)
        {
            proofs.Add(new ProofOfDeliveryInfo
            {
                Title = StringResource.safeplace_image,
                Subtitle = model.LocationText,
                ImageByte = model.Image,
                IsSharable = true
            });
            adapter.DisplayDeliveryProofButton();
            // The photo bytes go to the adapter directly as well as into the list entry.
            adapter.SetAndLoadProofOfDeliveryImage(model.Image);
        }

        void INetworkAndHttpClient<TrackingSafePlaceApiModel>.FailedNetwork(NetworkError model) => ProofFailed(StringResource.safeplace_image, model);

        /// <summary>A proof the server does not have is left out; any other failure is listed with its message.</summary>
        private void ProofFailed(string title, NetworkError model)
        {
            if (model.statusCode == HttpStatusCode.NotFound)
            {
                return;
            }
            // The entry has no image, and IsSharable stays false.
            proofs.Add(new ProofOfDeliveryInfo { Title = title, Error = new ProofOfDeliveryError { ErrorMessage = model.Message } });
            adapter.DisplayDeliveryProofButton();
        }

        void INetworkAndHttpClient<TrackingHistoryApiModel>.Success(TrackingHistoryApiModel model)
        {
            // Saves the name echoed by the first returned mail piece; if there is none, the name
            // becomes empty.
            AliasSaved(model?.MailPieces?.FirstOrDefault()?.Alias ?? string.Empty);
        }

        void INetworkAndHttpClient<TrackingHistoryApiModel>.FailedNetwork(NetworkError model)
        {
            // AliasSaved is not called, so the stored name and the value sent back stay as they
            // were.
            adapter.UpdateAliasNameError(StringResource.sorry_we_are_unable_to_update_);
        }

        void INetworkAndHttpClient<TrackingHistoryApiModel>.StartedNetwork()
        {
        }

        void INetworkAndHttpClient<TrackingHistoryApiModel>.FinishedNetwork()
        {
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            // The connection manager is set to null in OnDestroy, hence the null-conditional.
            connectionManager?.RefreshToken_Success(model);
        }

        /// <summary>E0007: the guest's daily allowance is used up, so the guest is offered to log in.</summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            connectionManager?.RefreshToken_Failed();
            if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
            {
                ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { }, false, null);
            }
            else
            {
                // Other token failures are passed to a pending postcode check, if there is one,
                // with the attempts not marked as used up.
                verifyPostcodeCallback?.Invoke(false, viewModel, model?.Message, model?.Message, model?.Title, false);
            }
        }
    }
}
