/*
 * Shows purchase history in two tabs: digital receipts filled from the server, and paper receipts
 * read from local storage, which can be added by taking a photo. Loading the order history is a
 * chain of calls. A tab click shows the loading dialog and fetches proof-of-postage history. That
 * result is synchronised into local SQL, and then transactions are always requested; their
 * callbacks hide the dialog and fill the adapter, and further pages load when the fragment reports
 * its last item visible. The activity is the callback target for seven INetworkAndHttpClient
 * interfaces: shipment, tracking, ePOP and cancel successes go to TransactionHistoryManager, and
 * most failures show a retry dialog built here.
 */
using Android;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Helper;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.ConsumerCollection;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.ViewTypes;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;

using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using SelveTor.Droid.Accessibility;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Math = System.Math;
using Stream = System.IO.Stream;
using StringComparison = System.StringComparison;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// The keyboard starts hidden and the window pans instead of resizing when it opens.
    /// </summary>
    [global::Android.App.Activity(WindowSoftInputMode = global::Android.Views.SoftInput.StateHidden | global::Android.Views.SoftInput.AdjustPan)]
    public class MyHistoryActivity : ConsentManagerActivity, INetworkAndHttpClient<TransactionResponseModel>, 
                                     INetworkAndHttpClient<TrackingEventsApiModel>, INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>,
                                     INetworkAndHttpClient<EpopModel>, INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>, 
                                     INetworkAndHttpClient<SendAnItemShipmentLabelModel>, INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>
    {
        /// <summary>
        /// Intent extra key read once in OnCreate; when true, the paper receipts tab is selected
        /// first instead of the digital receipts tab.
        /// </summary>
        public const string KeyShowProofOfPostageTabFirst = "KeyShowProofOfPostageTabFirst";
        /// <summary>
        /// Static, so the value outlives this instance and is read in OnResume; nothing in this
        /// class sets it to true, and OnResume clears it after showing the deletion notice once.
        /// </summary>
        public static bool HasDeletedPaperReceipt;
        /// <summary>
        /// Static flag checked in OnResume and cleared there before the photo and upload flags are
        /// acted on, so those follow-up actions run at most once per return.
        /// </summary>
        public static bool HasNavigatedBackFromResults;
        /// <summary>
        /// Set to true by AddNewProofOfPostingClick; when HasNavigatedBackFromResults is also set,
        /// OnResume restarts photo capture.
        /// </summary>
        public static bool HasProofOfPostingPhotoTaken;
        /// <summary>
        /// Cleared by AddNewProofOfPostingClick, so when both photo flags are set on return, the
        /// capture restarts and the upload branch in OnResume sees false and is skipped.
        /// </summary>
        public static bool HasUploadedProofOfPostagePhoto;

        /// <summary>
        /// True until the end of the first OnResume, so the reload in OnResume does not repeat the
        /// load that OnCreate already started.
        /// </summary>
        private bool firstload = true;
        /// <summary>
        /// Latest transactions page received; CanLoadMore reads its Page and TotalPages to decide
        /// whether lazy loading may request another page.
        /// </summary>
        private TransactionResponseModel transactionResponse;

        /// <summary>
        /// Shared by the runtime permission request and the app-settings screen, so both
        /// OnRequestPermissionsResult and OnActivityResult recheck permissions for this code.
        /// </summary>
        private const int RequestPermissionCameraAndStorage = 1;
        const int RequestCodeCamera = 2;
        private HttpClientRequestMyHistory transactionService;
        private global::Android.Net.Uri? mHighQualityImageUri;
        /// <summary>
        /// Copied from the intent extra in OnCreate and used only there to pick the initial tab.
        /// </summary>
        private bool shouldShowProofOfPostageTabFirst;
        /// <summary>
        /// Guards the two-step load in ButtonOrderHistoryClick; OnResume and RefreshUI set it back
        /// to false to force a full reload.
        /// </summary>
        private bool isOrderHistoryInitialized;
        private CustomToolbar toolbar;
        /// <summary>
        /// Defaults to orderHistory, the first enum member, so before any click the activity counts
        /// as being on the order history tab.
        /// </summary>
        private SelectedTab tabSelected;
        private LinearLayout button_postage_receipts;
        private LinearLayout button_purchase_history;
        private LinearLayout order_history_selected;
        private LinearLayout postage_receipt_selected;
        private TransactionHistoryManager transactionHistoryManager;
        private TextviewPrimary label_purchase_history;
        private TextviewPrimary label_postage_receipt;
        private FrameLayout postageReceiptsContainer;
        private FrameLayout orderHistoryContainer;
        private OrderHistoryContainerFragment orderHistoryFragment;
        /// <summary>
        /// True while a further page is being fetched for paging; a failed fetch then only hides
        /// the spinner and shows no error dialog.
        /// </summary>
        private bool isLazyLoadingTransactions;
        /// <summary>
        /// Last proof-of-postage list from the server, which may be null; it is replaced each time
        /// the history call succeeds.
        /// </summary>
        public List<ProofsOfPostageHistoryEntryModel> ProofOfPostageHistory;

        /// <summary>
        /// Identifier this page passes to the base class for information messages.
        /// </summary>
        protected override InformationMessagePageIds PageId
        {
            get => InformationMessagePageIds.PurchaseHistory;
        }

        /// <summary>
        /// Analytics view the base class records when the page renders.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender
        {
            get => TealiumViewType.PurchaseHistory;
        }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The service receives this activity as its callback, so its results arrive through
            // INetworkAndHttpClient<TransactionResponseModel>.
            transactionService = new HttpClientRequestMyHistory(this, BaseHelper.CreateHttpHelperModel(this, new KeyChainHelper().GetKeyChainValue("Send an item").Key));
            if (SelveTor.Droid.HelperGeneral.IntentHelper.ContainsKey(Intent, KeyShowProofOfPostageTabFirst))
            {
                shouldShowProofOfPostageTabFirst = Intent.GetBooleanExtra(KeyShowProofOfPostageTabFirst, false);
                // The key is removed after reading, so a later pass over the same intent does not
                // force the paper receipts tab again.
                SelveTor.Droid.HelperGeneral.IntentHelper.ClearKey(Intent, KeyShowProofOfPostageTabFirst);
            }
            firstload = true;
            SetContentView(Resource.Layout.my_history_layout);

            // The toolbar's back action finishes this activity through TransitionHelper.
            toolbar = new CustomToolbar(this, StringResource.purchase_history, onBackClick: () => TransitionHelper.Finish(this));
            footer = new Footer(this, thisViewType);
            FindViewById<LinearLayout>(Resource.Id.title_layout).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            transactionHistoryManager = new TransactionHistoryManager(this);
            // The manager can ask for a full reload; OnDestroy removes this handler.
            transactionHistoryManager.RefreshUI += RefreshUI;
            button_purchase_history = FindViewById<LinearLayout>(Resource.Id.button_purchase_history);
            label_purchase_history = FindViewById<TextviewPrimary>(Resource.Id.label_purchase_history);
            order_history_selected = FindViewById<LinearLayout>(Resource.Id.order_history_selected);
            // Digital receipts start highlighted with its indicator visible, matching the default
            // value of tabSelected.
            label_purchase_history.SetTextColor(ColorHelper.RedHexD40918);
            order_history_selected.Visibility = ViewStates.Visible;
            label_purchase_history.Text = StringResource.digital_receipts;
            button_purchase_history.Click += ButtonOrderHistoryClick;

            button_postage_receipts = FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.button_archived);
            label_postage_receipt = FindViewById<TextviewPrimary>(Resource.Id.label_postage_receipt);
            postage_receipt_selected = FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.postage_receipt_selected);
            // The paper receipts indicator stays in the layout but is not drawn until that tab is
            // selected.
            postage_receipt_selected.Visibility = ViewStates.Invisible;
            label_postage_receipt.Text = StringResource.paper_receipts;
            button_postage_receipts.Click += ButtonPostageReceiptsClick;

            orderHistoryContainer = FindViewById<FrameLayout>(Resource.Id.order_history_container);
            orderHistoryContainer.Visibility = ViewStates.Visible;
            FindViewById<LinearLayout>(Resource.Id.remembered_item_desc_layout).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            orderHistoryFragment = new OrderHistoryContainerFragment();
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.order_history_container, orderHistoryFragment).Commit();
            // The fragment raises this event when its last row becomes visible, and the handler
            // fetches the next page.
            orderHistoryFragment.LastTransactionVisible += LastTransactionVisible;

            postageReceiptsContainer = FindViewById<FrameLayout>(Resource.Id.add_new_proof_of_posting_container);
            postageReceiptsContainer.Visibility = ViewStates.Gone;
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.add_new_proof_of_posting_container, new PostageReceiptsContainerFragment()).Commit();
            // Runs both fragment transactions at once, so later FindFragmentById calls in OnResume
            // and the callbacks find the fragments.
            SupportFragmentManager.ExecutePendingTransactions();
            // Clears shared transaction state from an earlier visit before the first load starts.
            TransactionHistoryCache.Instance.Reset();
            if (shouldShowProofOfPostageTabFirst)
            {
                // Because tabSelected is still orderHistory, this switches tabs but does not start
                // the order history load; the load starts once the user selects the digital
                // receipts tab.
                ButtonPostageReceiptsClick(null, null);
            }
            else
            {              
                // With tabSelected already orderHistory, the tab-switch animation is skipped and
                // only the first load runs.
                ButtonOrderHistoryClick(null, null);
            }
        }


        protected override void OnResume()
        {
            base.OnResume();
            // The paper receipts list is rebuilt from local SQL on every resume, so photos added
            // or deleted on other screens show up.
            var postageReceiptsFragment = SupportFragmentManager.FindFragmentById(Resource.Id.add_new_proof_of_posting_container) as PostageReceiptsContainerFragment;

            postageReceiptsFragment?.adapter?.UpdateList(new SqlMyProofsOfPosting().GetItemsOrdered(this));

            // On later resumes the order history is reloaded from scratch; the first resume is
            // skipped because OnCreate has just started the load.
            if (tabSelected == SelectedTab.orderHistory && !firstload)
            {
                if (SupportFragmentManager.FindFragmentById(Resource.Id.order_history_container) is OrderHistoryContainerFragment orderHistoryContainer)
                {
                    // Emptying the adapter before the reload keeps old rows from showing while new
                    // data is fetched.
                    orderHistoryContainer?.TransactionsAdapter?.UpdateList(new TransactionResponseModel { Transactions = null });
                    transactionService?.Reset();
                    isOrderHistoryInitialized = false;
                    // isOrderHistoryInitialized was just cleared, so this call runs the full
                    // proof-of-postage then transactions chain again.
                    ButtonOrderHistoryClick(null, null);
                }
            }

            // The deletion notice appears only while the paper receipts tab is showing; the flag
            // is cleared first so it appears once.
            if (tabSelected == SelectedTab.postageReceipts && HasDeletedPaperReceipt)
            {
                TealiumHelper.TrackView(Application, TealiumViewType.PurchaseHistoryReceiptDeletedDialog);
                HasDeletedPaperReceipt = false;
                var tooltipDialog = new TooltipDialog(this,
                                                      StringResource.deleted,
                                                      StringResource.your_image_has_been_deleted);
                tooltipDialog.AddPositiveButton(this, StringResource.ok, () => TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistoryReceiptDeletedDialog.OkEvent));
                tooltipDialog.Show();
            }

            if (tabSelected == SelectedTab.postageReceipts)
            {
                // Keeps the keyboard hidden on the paper receipts tab, overriding the window mode
                // for this resume.
                Window?.SetSoftInputMode(global::Android.Views.SoftInput.StateAlwaysHidden);
            }

            firstload = false;

            if (HasNavigatedBackFromResults)
            {
                HasNavigatedBackFromResults = false;
                // Both follow-up actions depend on the static photo flags; the capture check runs
                // before the upload check because it changes HasUploadedProofOfPostagePhoto.
                if (HasProofOfPostingPhotoTaken)
                {
                    AddNewProofOfPostingClick();
                }
                if (HasUploadedProofOfPostagePhoto)
                {
                    postageReceiptsFragment?.UploadPhotoProcess();
                }
            }
        }

        protected override void OnDestroy()
        {
            // Both handlers are detached so the manager and the fragment no longer call into this
            // activity after it is destroyed.
            base.OnDestroy();
            if (transactionHistoryManager != null)
            {
                transactionHistoryManager.RefreshUI -= RefreshUI;
            }
            orderHistoryFragment.LastTransactionVisible -= LastTransactionVisible;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Analytics records only the camera answer; TakePictureIfPermissionIsGranted then
            // checks camera and storage together.
            if (requestCode == RequestPermissionCameraAndStorage)
            {
                if (PermissionRequestHelper.IsPermissionGranted(this, Android.Manifest.Permission.Camera))
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistoryCameraConsent.OkEvent);
                }
                else
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistoryCameraConsent.DontAllowEvent);
                }

                TakePictureIfPermissionIsGranted();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] global::Android.App.Result resultCode, global::Android.Content.Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Reached when the user returns from the app settings screen opened by the
            // permissions-denied dialog, so permissions are checked again.
            if (requestCode == RequestPermissionCameraAndStorage)
            {
                TakePictureIfPermissionIsGranted();
            }
        }

        /// <summary>
        /// Opens the hybrid collections screen titled for sending an item, with extras asking it to
        /// go to the basket URL and show the basket icon.
        /// </summary>
        private void MyBasket()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistory.BasketEvent);
            var intentbox = new global::Android.Content.Intent(this, typeof(ConsumerCollectionsHybridActivity));
            intentbox.PutExtra("tv_title", StringResource.send_an_item);
            intentbox.PutExtra("go_to_my_basket_url", true);
            intentbox.PutExtra("set_basket_icon", true);
            TransitionHelper.StartActivity(this, intentbox, thisViewType);

        }

        /// <summary>
        /// Paging handler: another page is requested only when the last response reports more
        /// pages; otherwise the lazy-loading flag is cleared.
        /// </summary>
        private async void LastTransactionVisible(object sender, EventArgs e)
        {
            if (CanLoadMore())
            {
                // Set before the request so a failure in FailedNetwork only hides the spinner and
                // shows no error dialog.
                isLazyLoadingTransactions = true;
                orderHistoryFragment?.ShowSpinner();

                await transactionService?.LoadTransactionsAsync(false);
            }
            else
            {
                isLazyLoadingTransactions = false;
            }
        }

        /// <summary>
        /// Selects the digital receipts tab; when that tab is not initialized yet it starts the
        /// load chain whatever tab was selected before.
        /// </summary>
        private void ButtonOrderHistoryClick(object? sender, EventArgs ev)
        {
            if (!isOrderHistoryInitialized)
            {
                isOrderHistoryInitialized = true;
                isLazyLoadingTransactions = false;
                // The dialog stays up across both requests and is hidden by the transaction
                // callbacks.
                ShowLoadingDialog();
                
                // Proof-of-postage history is fetched first; its Success and FailedNetwork
                // callbacks both go on to request transactions.
                var service = new HttpClientRequestProofsOfPostageHistory(this,
                                                                          BaseHelper.CreateHttpHelperModel(),
                                                                          null);
                service.GetProofsOfPostageHistory();
            }

            // Tab visuals and analytics change only when coming from the paper receipts tab, so
            // clicking the active tab only (re)loads when needed.
            if (tabSelected == SelectedTab.postageReceipts)
            {
                int width = order_history_selected.Width;
                int newWidth = postage_receipt_selected.Width;

                // The order history indicator is placed one width away and animated back to zero
                // translation, while the paper receipts indicator slides its own width to the
                // left.
                order_history_selected.SetX(width);
                order_history_selected.Animate()?.TranslationX(0);
                postage_receipt_selected.Animate()?.TranslationX(-newWidth);

                tabSelected = SelectedTab.orderHistory;
                label_purchase_history.SetTextColor(ColorHelper.RedHexD40918);
                label_postage_receipt.SetTextColor(ColorHelper.RMGreyHex404044);
                order_history_selected.Visibility = ViewStates.Visible;
                orderHistoryContainer.Visibility = ViewStates.Visible;
                postageReceiptsContainer.Visibility = ViewStates.Gone;

                TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistory.TogglePurchaseHistoryEvent);
            }
        }

        /// <summary>
        /// Switches to the paper receipts tab only when order history is selected; it starts no
        /// network load.
        /// </summary>
        private void ButtonPostageReceiptsClick(object? sender, EventArgs e)
        {
            if (tabSelected == SelectedTab.orderHistory)
            {
                int width = postage_receipt_selected.Width;
                int newWidth = order_history_selected.Width;

                // Mirrors the order history animation: the paper receipts indicator comes in from
                // the left as the order history indicator slides right by its width.
                postage_receipt_selected.SetX(-width);
                order_history_selected.Animate()?.TranslationX(newWidth);
                postage_receipt_selected.Animate()?.TranslationX(0);
            
                tabSelected = SelectedTab.postageReceipts;
                label_purchase_history.SetTextColor(ColorHelper.RMGreyHex404044);
                label_postage_receipt.SetTextColor(ColorHelper.RedHexD40918);
                postage_receipt_selected.Visibility = ViewStates.Visible;
                // Moves TalkBack focus to the paper receipts button after the switch.
                TalkBackHelper.SendFocus(button_postage_receipts);
                order_history_selected.Visibility = ViewStates.Invisible;
                orderHistoryContainer.Visibility = ViewStates.Gone;
                postageReceiptsContainer.Visibility = ViewStates.Visible;

                TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistory.TogglePaperReceiptsEvent);
            }
        }

        /// <summary>
        /// Handler for the manager's RefreshUI event: it empties the list, resets the transaction
        /// service and reruns the full load chain.
        /// </summary>
        private void RefreshUI()
        {
            if (SupportFragmentManager.FindFragmentById(Resource.Id.order_history_container) is OrderHistoryContainerFragment orderHistoryContainer)
            {
                orderHistoryContainer?.TransactionsAdapter?.UpdateList(new TransactionResponseModel());
                transactionService?.Reset();
                isOrderHistoryInitialized = false;
                ButtonOrderHistoryClick(null, null);
            }
        }

        public override void OnBackClicked()
        {
            // When this activity is the task's root, back goes to the home menu instead of leaving
            // the app.
            if (IsTaskRoot)
            {
                TransitionHelper.StartActivity<HomeMainMenuActivity>(this, FooterViewType.Home);
                return;
            }
            base.OnBackClicked();
        }

        /// <summary>
        /// Starts adding a paper receipt: it sets the photo flags, then takes a picture if camera
        /// and storage access are granted, otherwise asks for them.
        /// </summary>
        public void AddNewProofOfPostingClick()
        {
            HasProofOfPostingPhotoTaken = true;
            HasUploadedProofOfPostagePhoto = false;
            TealiumHelper.TrackEvent(Application, TealiumViewType.PurchaseHistory.AddANewPaperReceipt);
            if (PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.Camera))
            {
                // From Android 13 (Tiramisu) on, ReadMediaImages is checked; earlier versions
                // check WriteExternalStorage.
                if (VersionHelper.CheckSystemVersion(Android.OS.BuildVersionCodes.Tiramisu)
                    ? PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.ReadMediaImages)
                    : PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.WriteExternalStorage))
                {
                    TakePicture();
                    return;
                }
            }
            TealiumHelper.TrackView(Application, TealiumViewType.PurchaseHistoryCameraConsent);

            // Each entry pairs a permission with the rationale text shown for it; the second
            // permission follows the same Android 13 split as above.
            var list = new List<string[]>
            {
                new[] { Android.Manifest.Permission.Camera, string.Format(StringResource.blank_permission_is_needed_for_blank, StringResource.camera,  StringResource.taking_pictures_with_your_phone) },
                new[] { VersionHelper.CheckSystemVersion(Android.OS.BuildVersionCodes.Tiramisu) ? Android.Manifest.Permission.ReadMediaImages : Android.Manifest.Permission.WriteExternalStorage,
                        VersionHelper.CheckSystemVersion(Android.OS.BuildVersionCodes.Tiramisu) ? "Photos permission is needed to save a photo on your phone" : "Write External Storage is needed to save a photo on your phone" }
            };

            // When RequestPermission returns true the picture is taken at once;
            // OnRequestPermissionsResult handles the same request code.
            if (permissionRequestHelper.RequestPermission(RequestPermissionCameraAndStorage, list))
            {
                TakePicture();
            }
        }

        /// <summary>
        /// Takes a picture when camera and storage access are both granted; otherwise it logs what
        /// is missing and offers the app settings screen.
        /// </summary>
        private void TakePictureIfPermissionIsGranted()
        {
            if (PermissionRequestHelper.IsPermissionGranted(this, Android.Manifest.Permission.Camera))
            {
                if (VersionHelper.CheckSystemVersion(Android.OS.BuildVersionCodes.Tiramisu)
                    ? PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.ReadMediaImages)
                    : PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.WriteExternalStorage))
                {
                    TakePicture();
                    return;
                }
            }

            var hasCamera = PermissionRequestHelper.IsPermissionGranted(this, Android.Manifest.Permission.Camera);
            var hasStorage = VersionHelper.CheckSystemVersion(global::Android.OS.BuildVersionCodes.Tiramisu)
                ? PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.ReadMediaImages)
                : PermissionRequestHelper.IsPermissionGranted(this, Manifest.Permission.WriteExternalStorage);
            SentryAnalyticsHelper.TrackEvent(GetType(), $"Denied permissions - camera:{hasCamera}, storage:{hasStorage}", null);

            var permission = VersionHelper.CheckSystemVersion(global::Android.OS.BuildVersionCodes.Tiramisu) ? "photo" : "storage";
            // Example on Android 13 or later with both denied: "Please enable camera and photo
            // permissions"; with only the camera granted: "Please enable photo permission"; with
            // only the camera denied, the camera resource string is used.
            var message = (!hasCamera && !hasStorage) ? $"Please enable camera and {permission} permissions" : hasCamera == false ? StringResource.please_enable_camera_permission : $"Please enable {permission} permission";

            TooltipDialog tooltipDialog = new TooltipDialog(this, StringResource.permissions_denied, message);
            tooltipDialog.AddPositiveButton(this,
                StringResource.change_permission_settings,
                () =>
                {
                    var intent = new global::Android.Content.Intent();
                    intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
                    // A package URI for this app makes the settings action open this app's details
                    // page; the request code brings control back to OnActivityResult.
                    intent.SetData(global::Android.Net.Uri.FromParts("package", PackageName, null));
                    TransitionHelper.StartActivityForResult(this, intent, requestCode: RequestPermissionCameraAndStorage, thisViewType);
                });
            tooltipDialog.AddNegativeButton(this, StringResource.cancel, null);
            tooltipDialog.Show();
        }

        /// <summary>
        /// Captures a photo with the MAUI MediaPicker and opens PostageReceiptsResultActivity with
        /// its file URI as ExtraStream; when no photo comes back, nothing is started.
        /// </summary>
        private async Task TakePicture()
        {
            if (MediaPicker.Default.IsCaptureSupported)
            {
                FileResult photo = await MediaPicker.Default.CapturePhotoAsync();
                if (photo != null)
                {
                    var file = new global::Java.IO.File(photo.FullPath);
                    var uri = global::Android.Net.Uri.FromFile(file);
                    if (uri == null)
                    {
                        SentryAnalyticsHelper.TrackEvent(GetType(), "Uri path is null", null);
                        return;
                    }
                    var intent = new global::Android.Content.Intent(this, typeof(PostageReceiptsResultActivity));
                    intent.PutExtra(global::Android.Content.Intent.ExtraStream, uri);
                    StartActivity(intent);
                }
            }
            else
            {
                // Devices without capture support get an OK dialog and no capture.
                TooltipDialog.ShowOkDialog(this, null, StringResource.this_device_cannot_handle_the_image_capture_intent);
            }
        }

        /// <summary>
        /// Example: Page 2 of TotalPages 3 gives true; Page 3 of 3 gives false, and so does having
        /// no response yet.
        /// </summary>
        private bool CanLoadMore()
        {
            if (transactionResponse == null)
            {
                return false;
            }
            return transactionResponse.Page < transactionResponse.TotalPages;
        }

        /// <summary>
        /// Transactions success, run on the UI thread because it touches dialogs, the spinner and
        /// the adapter.
        /// </summary>
        void INetworkAndHttpClient<TransactionResponseModel>.Success(TransactionResponseModel model)
        {
            RunOnUiThread(() =>
            {
                HideLoadingDialog();
                orderHistoryFragment.HideSpinner();

                // Stored for CanLoadMore before the list is updated, so paging uses the page
                // numbers of this response.
                transactionResponse = model;

                if (SupportFragmentManager.FindFragmentById(Resource.Id.order_history_container) is OrderHistoryContainerFragment fragment)
                {
                    // A response with null Transactions leaves the list as it was.
                    if (model.Transactions != null)
                    {
                        fragment.TransactionsAdapter.UpdateList(model);
                    }
                }
                // Hands AccView the toolbar's left view once the list is shown.
                AccView = toolbar.GetLeftView();
            });
        }

        void INetworkAndHttpClient<SendAnItemShipmentLabelModel>.Success(SendAnItemShipmentLabelModel model) => transactionHistoryManager.HandleShipmentLabelSuccess(model);
        void INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>.Success(SendAnItemShipmentQRCodeModel model) => transactionHistoryManager.HandleQRCodeSuccess(model);
        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model) => transactionHistoryManager.HandleItemTrackingSuccess(model);
        void INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork(NetworkError model) => transactionHistoryManager.HandleItemTrackingFail(model);

        void INetworkAndHttpClient<TransactionResponseModel>.FailedNetwork(NetworkError model)
        {
            RunOnUiThread(() =>
            {
                // No dialog is shown on an activity that is finishing or destroyed.
                if (!IsFinishing && !IsDestroyed)
                {
                    HideLoadingDialog();
                    // A failed further page only stops the spinner; the rows already loaded stay
                    // and no error dialog appears.
                    if (isLazyLoadingTransactions)
                    {
                        orderHistoryFragment.HideSpinner();
                        return;
                    }

                    // A message equal to the connectivity string, ignoring case, is tracked as an
                    // internet error; any other message counts as an other error.
                    var errorView = string.Equals(model?.Message, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase)
                        ? TealiumViewType.PurchaseHistoryInternetErrorDialog
                        : TealiumViewType.PurchaseHistoryOtherErrorDialog;

                    TealiumHelper.TrackView(Application, errorView, TealiumViewType.GetPageErrorMessage(model?.Message, "Network/System Validation Error"));

                    var tooltipDialog = new TooltipDialog(this, model?.Title, model?.Message);
                    tooltipDialog.AddPositiveButton(this,
                        StringResource.try_again,
                        () =>
                        {
                            TealiumHelper.TrackEvent(Application, errorView.TryAgainEvent);
                            // Try again calls LoadTransactionsAsync with true, while the first
                            // load and paging pass false.
                            transactionService.LoadTransactionsAsync(true);
                        });
                    tooltipDialog.AddNegativeButton(this,
                                                    StringResource.cancel,
                                                    () => TealiumHelper.TrackEvent(Application, errorView.CancelEvent));
                    tooltipDialog.Show();
                }
            });
        }

        /// <summary>
        /// A cancellation that succeeds is handled by the manager.
        /// </summary>
        void INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>.Success(ConsumerCollectionsCancelResponseModel model)
        {
            transactionHistoryManager.HandleCollectionCancelSuccess();
        }

        void INetworkAndHttpClient<ConsumerCollectionsCancelResponseModel>.FailedNetwork(NetworkError model)
        {
            // Same error classification as the transactions failure; retry cancels the collection
            // of the transaction held in TransactionHistoryCache.
            var errorView = string.Equals(model?.Message, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase)
                       ? TealiumViewType.PurchaseHistoryInternetErrorDialog
                       : TealiumViewType.PurchaseHistoryOtherErrorDialog;

            TealiumHelper.TrackView(Application, errorView, TealiumViewType.GetPageErrorMessage(model?.Message, "Network/System Validation Error"));

            var tooltipDialog = new TooltipDialog(this, model?.Title, model?.Message);
            tooltipDialog.AddPositiveButton(this, 
                                            StringResource.try_again,
                                            () =>
                                            {
                                                TealiumHelper.TrackEvent(Application, errorView.TryAgainEvent);
                                                orderHistoryFragment.TransactionsAdapter.CancelCollection(TransactionHistoryCache.Instance.SelectedTransaction);
                                            });
            tooltipDialog.AddNegativeButton(this, 
                                            StringResource.cancel,
                                            () => TealiumHelper.TrackEvent(Application, errorView.CancelEvent));
            tooltipDialog.Show();
        }

        void INetworkAndHttpClient<EpopModel>.Success(EpopModel model)=> transactionHistoryManager.HandleEpopSuccess(model);

        /// <summary>
        /// The manager receives a retry action that repeats the ePOP request for the shipment held
        /// in TransactionHistoryCache.
        /// </summary>
        void INetworkAndHttpClient<EpopModel>.FailedNetwork(NetworkError model)=> transactionHistoryManager?.HandleEpopFail(model, () => orderHistoryFragment?.TransactionsAdapter?.EpopClick(TransactionHistoryCache.Instance.SelectedShipment));

        void INetworkAndHttpClient<SendAnItemShipmentLabelModel>.FailedNetwork(NetworkError model)
        {
            var errorView = string.Equals(model?.Message, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase)
                         ? TealiumViewType.PurchaseHistoryInternetErrorDialog
                         : TealiumViewType.PurchaseHistoryOtherErrorDialog;

            TealiumHelper.TrackView(Application, errorView, TealiumViewType.GetPageErrorMessage(model?.Message, "Network/System Validation Error"));

            var tooltipDialog = new TooltipDialog(this, model?.Title, model?.Message);
            tooltipDialog.AddPositiveButton(this,
                StringResource.try_again,
                () =>
                {
                    TealiumHelper.TrackEvent(Application, errorView.TryAgainEvent);
                    // Cached multiple shipments are cleared before the labels are requested again
                    // for the selected transaction.
                    TransactionHistoryCache.Instance.MultipleShipments = null;
                    orderHistoryFragment.TransactionsAdapter.ViewLabels(TransactionHistoryCache.Instance.SelectedTransaction);   
                });
            tooltipDialog.AddNegativeButton(this,
                                            StringResource.cancel,
                                            () => TealiumHelper.TrackEvent(Application, errorView.CancelEvent));
            tooltipDialog.Show();
        }

        void INetworkAndHttpClient<SendAnItemShipmentQRCodeModel>.FailedNetwork(NetworkError model)
        {
            var errorView = string.Equals(model?.Message, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase)
                        ? TealiumViewType.PurchaseHistoryInternetErrorDialog
                        : TealiumViewType.PurchaseHistoryOtherErrorDialog;

            TealiumHelper.TrackView(Application, errorView, TealiumViewType.GetPageErrorMessage(model?.Message, "Network/System Validation Error"));

            var tooltipDialog = new TooltipDialog(this, model?.Title, model?.Message);
            tooltipDialog.AddPositiveButton(this,
                StringResource.try_again,
                () =>
                {
                    TealiumHelper.TrackEvent(Application, errorView.TryAgainEvent);
                    // As with labels, cached multiple shipments are cleared before the QR codes
                    // are requested again for the selected transaction.
                    TransactionHistoryCache.Instance.MultipleShipments = null;
                    orderHistoryFragment.TransactionsAdapter.ViewQRCodes(TransactionHistoryCache.Instance.SelectedTransaction);
                });
            tooltipDialog.AddNegativeButton(this,
                                            StringResource.cancel,
                                            () => TealiumHelper.TrackEvent(Application, errorView.CancelEvent));
            tooltipDialog.Show();
        }

        /// <summary>
        /// First step of the load chain: a non-null list is synchronised into local SQL, the list
        /// (even null) is stored, and then the first transactions page is requested.
        /// </summary>
        void INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>.Success(List<ProofsOfPostageHistoryEntryModel> history)
        {
            if (history != null)
            {
                var sqlProofsOfPostage = new SqlProofsOfPostage();
                sqlProofsOfPostage.SynchroniseWithLorviTraHistory(history);
            }
            ProofOfPostageHistory = history;

            transactionService?.LoadTransactionsAsync(false);
        }

        /// <summary>
        /// A failed proof-of-postage call still requests transactions, so digital receipts load
        /// without it.
        /// </summary>
        void INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>.FailedNetwork(NetworkError model)
        {
            transactionService?.LoadTransactionsAsync(false);
        }

        /// <summary>
        /// Shows the loading dialog again for this call; it is hidden by the transaction callbacks.
        /// </summary>
        void INetworkAndHttpClient<List<ProofsOfPostageHistoryEntryModel>>.FinishedNetwork()
        {
            ShowLoadingDialog();
        }

        /// <summary>
        /// Tracks which tab is active; orderHistory is the first member and so the default value of
        /// tabSelected.
        /// </summary>
        private enum SelectedTab
        {
            orderHistory,
            postageReceipts
        }
    }
}
