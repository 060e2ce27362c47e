/*
 * Base screen for tracking an item. OnCreate builds the toolbar and lets the subclass add its body
 * with AddBody. If the intent carries a tracking number, OnCreate then runs TrackAnItemAsync on it
 * at once. TrackAnItemAsync validates the number and hands it to one of the subclass hooks
 * (StartTrackingValidatePanNumberAsync or StartTrackingRequestAsync), or shows an error dialog.
 * Results come back through the explicit INetworkAndHttpClient Success and FailedNetwork members:
 * a success opens TrackAnItemResultActivity for a result, and a failure is logged and passed to
 * HandleFailedTrackingRequest.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous; 
using SelveTor.Droid.JourneyPennyBlack;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    public abstract class TrackAnItemBaseActivity : BaseActivity, INetworkAndHttpClient<TrackingEventsApiModel>
    {
        /// <summary>
        /// Request code that Success passes to StartActivityForResult, so the result from
        /// TrackAnItemResultActivity can be matched by this value.
        /// </summary>
        protected const int TrackAnItemResultResultCode = 101;
        /// <summary>
        /// Intent extra keys. TrackingNumber starts tracking straight from OnCreate, and FromFooter
        /// hides the toolbar back button.
        /// </summary>
        public const string TrackingNumber = "tracking_number";
        public const string FromFooter = "track_from_footer";
        protected TrackConnectionManager ConnectionManager;
        protected HmpoConnectionManager _hmpoConnectionManager;
        LinearLayout ll_root;
        /// <summary>
        /// Built in OnCreate. EnableDeleteButton and OnDestroy go through this field, and
        /// EnableDeleteButton does nothing while it is still null.
        /// </summary>
        CustomToolbar customToolbar;
        protected CustomToolbar toolbar;

        protected abstract int ContentViewId { get; }
        protected abstract void AddBody();
        protected abstract string GetTrackingNumber();
        protected abstract void HandleFailedTrackingRequest(Library.SelveTor.Portable.Tealium.NetworkError model);
        protected abstract TrackingEventsApiModel HandleSuccessTrackingResult(TrackingEventsApiModel model);
        protected abstract Task StartTrackingRequestAsync(string referenceNumber, bool protectedJourney = false);
        protected abstract Task StartTrackingValidatePanNumberAsync(string referenceNumber);
        protected abstract void SetInputErrorMode();
        protected abstract void ClearTrackingNumber();

        protected override InformationMessagePageIds PageId => InformationMessagePageIds.TRACK_AN_ITEMS_PAGE;

        /// <summary>
        /// Because this is async void, OnCreate returns to Android before a tracking request
        /// started here has finished.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(ContentViewId);

            // When opened from the footer, the back button is hidden and no Back_Click handler is
            // attached.
            if (IntentHelper.ContainsKey(Intent, FromFooter))
            {
                customToolbar = new CustomToolbar(this, StringResource.track, isTrackAnItem: true, hideBackButton: true);

            }
            else
            {
                customToolbar = new CustomToolbar(this, StringResource.track, isTrackAnItem: true, hideBackButton: false);
                customToolbar.iv_left.Click += Back_Click;
            }
            // The delete handler is attached for every user, but the button is hidden for
            // anonymous users.
            customToolbar.tv_delete.Click += DeleteEvent;

            if (LoginTokenHelper.IsAnonymousUser)
                customToolbar.tv_delete.Visibility = ViewStates.Gone;

            ll_root = FindViewById<LinearLayout>(Resource.Id.linear_root);
            ll_root.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            ll_root.Touch += LinearRoot_Touch;

            // AddBody runs before the intent's tracking number is processed, so any subclass hook
            // that TrackAnItemAsync calls runs after the body is built.
            AddBody();

            if (IntentHelper.ContainsKey(Intent, TrackingNumber))
            {
                var referenceNumber = Intent.GetStringExtra(TrackingNumber);

                // The protected journey is requested only when the edge server setting is enabled
                // and the user is anonymous. In every other case it is false.
                await TrackAnItemAsync(referenceNumber, CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser);

                IntentHelper.ClearKey(Intent, TrackingNumber);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing Back_Click is harmless on the footer path, where it was never added,
            // because C# ignores -= for a handler that is not subscribed.
            if (customToolbar.iv_left != null) {
                customToolbar.iv_left.Click -= Back_Click;
            }
            ll_root.Touch -= LinearRoot_Touch;
        }

        /// <summary>
        /// An enabled button is drawn red and a disabled one grey. Before OnCreate has built the
        /// toolbar, this call has no effect.
        /// </summary>
        protected void EnableDeleteButton(bool enable)
        {
            if (customToolbar != null)
            {
                customToolbar.tv_delete.Enabled = enable;
                customToolbar.tv_delete.SetTextColor(enable ? ColorHelper.RedHexD40918 : ColorHelper.SecondaryGreyHex8F9495);
            }
        }

        /// <summary>
        /// Anonymous users go to the guest main menu with a clear-top start instead of the normal
        /// back behaviour.
        /// </summary>
        private void Back_Click(object sender, System.EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser) 
                TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this, FooterViewType.None,TransitionAnimationType.None);           
            else
                OnBackClicked();
        }

        /// <summary>
        /// Overrides that do not call base lose this analytics event.
        /// </summary>
        protected virtual void DeleteEvent(object sender, System.EventArgs e)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem.DeleteEvent);
        }

        protected override void OnPause()
        {
            base.OnPause();
            KeyboardHelper.DismissKeyboard(this);
        }

        /// <summary>
        /// A null or empty reference returns silently with no error shown. Every other input ends
        /// in exactly one of three outcomes: the PAN validation hook, the tracking request hook, or
        /// an error path.
        /// </summary>
        protected async Task TrackAnItemAsync(string referenceNumber, bool protectedJourney = false)
        {
            if (string.IsNullOrEmpty(referenceNumber))
            {
                return;
            }

            KeyboardHelper.DismissKeyboard(this);

            Library.SelveTor.Portable.Utils.ReferenceNumberValidation validated;

            // Exactly 13 characters with a case-insensitive "pex" prefix get the prefix removed,
            // and the remainder is used from here on. For example, "PEX1234567890" is validated
            // and sent as "1234567890".
            if (referenceNumber.Length == 13 && referenceNumber.Substring(0,3).ToLower() == "pex")
            {
                var s = referenceNumber.Remove(0, 3);
                validated = TrackingHelper.ValidateReferenceNumber(s, false, false);
                referenceNumber = s;
            }
            else
            {
                validated = TrackingHelper.ValidateReferenceNumber(referenceNumber, false, false);
            }

            // A PAN number is stored in the static PanNumber of whichever activity fits the user
            // type, then checked by the subclass. The early return keeps StartTrackingRequestAsync
            // from running for it.
            if (validated.IsValid && validated.IsPanNumber)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    AnonTrackAnItemActivity.PanNumber = referenceNumber;
                }
                else
                {
                    TrackAnItemActivity.PanNumber = referenceNumber;
                }

                await StartTrackingValidatePanNumberAsync(referenceNumber);
                return;
            }

            if (validated.IsValid)
            {
                await StartTrackingRequestAsync(referenceNumber, protectedJourney);
            }
            else
            {
                // The input is put into error mode before any of the three error branches shows
                // its dialog.
                SetInputErrorMode();

                if (validated.IsParcelForce)
                {
                    // The error event is chosen by comparing the validation message with the
                    // online_tracking_is_not_ resource. A match reports tracking as unavailable,
                    // and anything else reports a bad reference.
                    TealiumHelper.TrackError(Application,
                        validated.ErrorMessage.Equals(StringResource.online_tracking_is_not_)
                            ? TealiumViewType.TrackAnItem.ErrorParcelForceOnlineTrackingUnavailable
                            : TealiumViewType.TrackAnItem.ErrorParcelForceReferenceNumber);
                    ShowParcelForceDialog();
                }
                else if (validated.IsPennyBlack)
                {
                    BarcodedStampsErrorDialogue();
                }
                else
                {
                    // Whitespace-only input gets past the IsNullOrEmpty check above and is
                    // reported here as "required". Other invalid input is reported as the
                    // anonymous variant or the signed-in variant of the invalid-number error.
                    TealiumHelper.TrackError(Application, string.IsNullOrWhiteSpace(referenceNumber) ? TealiumViewType.TrackAnItem.ErrorRequiredTrackingNumber : LoginTokenHelper.IsAnonymousUser ? TealiumViewType.Anon_TrackAnItemSearchError.ErrorInvalidTrackingNumber : TealiumViewType.TrackAnItem.ErrorInvalidTrackingNumber);
                    TealiumHelper.TrackView(Application, TealiumViewType.TrackAnItem_Error, TealiumViewType.GetPageErrorMessage(validated.ErrorMessage, "Field Validation"));
                    var errorDialog = new TooltipDialog(this, StringResource.oops, StringResource.we_dont_seem_to_recognize_this_tracking_code_);
                    errorDialog.AddPositiveButton(this, StringResource.ok, () => TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_Error.OKEvent));
                    errorDialog.Show();
                }
            }
        }

        /// <summary>
        /// The dialog is posted to the main thread. Anonymous users get TrackBarcodeDialog, which
        /// is handed ClearTrackingNumber. Signed-in users can go to the barcoded stamp screen or
        /// dismiss, and dismissing clears the tracking number.
        /// </summary>
        protected void BarcodedStampsErrorDialogue()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    new TrackBarcodeDialog(this, ClearTrackingNumber).Show();
                    return;
                }

                var dialog = new TooltipDialog(this, StringResource.you_scanned_a_barcoded_stamp, StringResource.are_you_trying_to_watch_or_add_a_video_);
                dialog.AddPositiveButton(this, StringResource.go_to_barcoded_stamps, () =>
                    {
                        TealiumHelper.TrackEvent(Application, TealiumViewType.TrackAnItem_Error.OKEvent);
                        TransitionHelper.StartActivity<PB0BarcodedStampActivity>(this, FooterViewType.None, TransitionAnimationType.None);
                    });
                dialog.AddNegativeButton(this, StringResource.dismiss, ClearTrackingNumber);
                dialog.Show();
            });
        }

        /// <summary>
        /// The dialog is built on the calling thread but shown on the main thread.
        /// GetTrackingNumber is read when the button is tapped, so the URL uses the subclass's
        /// current value, not the reference that TrackAnItemAsync validated.
        /// </summary>
        protected void ShowParcelForceDialog()
        {
            var dialog = new TooltipDialog(this, StringResource.switch_to_parcelforce_to_track_this_item, StringResource.the_tracking_code_you_have_entered_);
            dialog.AddPositiveButton(this, StringResource.go_to_parcelforce, () =>
            {
                LinkHelper.OpenUrl(this, UrlStringResource.parcel_force_track + GetTrackingNumber());
            });
            dialog.AddNegativeButton(this, StringResource.cancel, () => { });
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (dialog != null)
                {
                    dialog.Show();
                }
            });
        }

        /// <summary>
        /// Tapping anywhere on the root layout hides the keyboard and takes focus away from the
        /// input.
        /// </summary>
        void LinearRoot_Touch(object sender, View.TouchEventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
            ll_root.ClearFocus();
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model)
        {
            // The result activity is built from the model that the subclass returns, not the one
            // received. Only MailPieces and IntegrationFooter are passed on, each serialized to
            // JSON.
            model = HandleSuccessTrackingResult(model);
            var intent = new Intent(this, typeof(TrackAnItemResultActivity));
            intent.PutExtra(TrackAnItemResultActivity.KeyMailPieces, JsonHelper.Serialize(model.MailPieces));
            intent.PutExtra(TrackAnItemResultActivity.KeyIntegrationFooter, JsonHelper.Serialize(model.IntegrationFooter));

            TransitionHelper.StartActivityForResult(this, intent, TrackAnItemResultResultCode, FooterViewType.None, TransitionAnimationType.None);
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            // The error is logged to analytics before the subclass handles it.
            TealiumHelper.TrackError(Application, model);
            HandleFailedTrackingRequest(model);
        }
    }
}
