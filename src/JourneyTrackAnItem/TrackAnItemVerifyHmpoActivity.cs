/*
 * Asks a tracking-number holder for a postcode, checks it on the device, then asks the track
 * connection manager to look the application up. The same activity receives the results of two
 * request kinds through explicit interface implementations: the passport lookup and the guest
 * token refresh. A lookup success opens TrackAnItemHmpoActivity with the tracking number and the
 * JSON result, then closes this screen. Lookup failures and most refresh failures show their
 * message as the postcode field's error. Refresh error E0007 opens the login or register dialog
 * instead.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.Base;
using SelveTor.Droid.Enums;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// Asks for the postcode of a passport application before its documents are listed; the
    /// server checks it.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class TrackAnItemVerifyHmpoActivity : BaseActivity, INetworkAndHttpClient<TrackingHmpoApiModel>, INetworkAndHttpClient<AnonLoginResultModel>
    {
        /// <summary>
        /// Read from the intent extra TrackAnItemHmpoActivity.KeyTrackingNumber, and null if that
        /// extra is absent. It is sent with the postcode and handed on to the result screen.
        /// </summary>
        private string panNumber;
        private MaterialTextInput postcode;
        private TextInputLayout postcodeLayout;
        private InputValidator postcodeValidator;
        /// <summary>
        /// Built with this activity, so results come back through the INetworkAndHttpClient
        /// implementations below.
        /// </summary>
        private TrackConnectionManager connectionManager;

        /// <summary>
        /// Returns null, so no Tealium view type is given for rendering this screen.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_track_an_item_verify_hmpo);
            panNumber = Intent.GetStringExtra(TrackAnItemHmpoActivity.KeyTrackingNumber);
            connectionManager = new TrackConnectionManager(this);

            new CustomToolbar(this, StringResource.track, null, null, false, OnBackClicked);
            // Guests get the guest footer and the standard footer view is hidden. Logged-in users
            // get the reverse, so only one footer shows.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                FindViewById(Resource.Id.footer).Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, FooterViewType.GuestTrackAnItem);
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.ll_rl_layout_guestFooter).Visibility = ViewStates.Gone;
                footer = new Footer(this, FooterViewType.TrackAnItem);
            }

            FindViewById<TextviewPrimary>(Resource.Id.tv_title).Text = StringResource.hm_passport_office_;
            FindViewById<TextviewPrimary>(Resource.Id.tv_message).Text = StringResource.please_enter_your_postcode_to_see_available_;
            postcodeLayout = FindViewById<TextInputLayout>(Resource.Id.til_postcode);
            postcode = new MaterialTextInput(postcodeLayout, FindViewById<TextInputEditText>(Resource.Id.et_postcode));
            postcode.Input.Hint = StringResource.postcode;
            postcodeValidator = new InputValidator();
            // Only emptiness is checked here; the postcode format is checked in VerifyClick.
            postcodeValidator.AddInput(postcode, new List<Validator<string>> { new StringNotEmptyValidator(StringResource.please_provide_a_valid_postcode_) });
            var button = FindViewById<ButtonPrimary>(Resource.Id.btn_continue);
            button.Text = StringResource.verify;
            button.Click += VerifyClick;
        }

        /// <summary>
        /// Passes only when the validator accepts the raw text and Utilities.IsValidPostcode
        /// accepts the cleaned text. Empty input fails the first test, and well-formed text in the
        /// wrong shape fails the second. Both failures show the same message.
        /// </summary>
        private async void VerifyClick(object sender, System.EventArgs e)
        {
            postcodeValidator.Validate();
            var text = Utilities.FormatAndRemoveInvalidCharactersFromPostCode(postcode.Input.Text);
            if (!postcodeValidator.IsValid || !Utilities.IsValidPostcode(text))
            {
                ViewHelper.SetInvalidShowError(postcodeLayout, postcode, StringResource.please_provide_a_valid_postcode_);
                return;
            }
            ViewHelper.SetValidHideError(postcodeLayout, postcode);
            // Writes the cleaned postcode back into the field, so the user sees exactly what is
            // sent.
            postcode.Input.Text = text;
            // The last argument is true only when the edge server setting is on and the user is a
            // guest.
            await connectionManager.StartHmpoTrackingRequestAsync(panNumber, text, CyberSecurityEdgeServerSetting.IsEnabled && LoginTokenHelper.IsAnonymousUser);
        }

        void INetworkAndHttpClient<TrackingHmpoApiModel>.Success(TrackingHmpoApiModel model)
        {
            var intent = new Intent(this, typeof(TrackAnItemHmpoActivity));
            intent.PutExtra(TrackAnItemHmpoActivity.KeyTrackingNumber, panNumber);
            intent.PutExtra(TrackAnItemHmpoActivity.KeyHmpoModel, JsonHelper.Serialize(model));
            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
            // Finishing here means going back from the result screen skips the postcode screen.
            Finish();
        }

        void INetworkAndHttpClient<TrackingHmpoApiModel>.FailedNetwork(NetworkError model)
        {
            // The typed postcode stays in place, so the user can correct it and retry.
            ViewHelper.SetInvalidShowError(postcodeLayout, postcode, model.Message);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            // The null-conditional skips forwarding if the manager has not been created yet.
            connectionManager?.RefreshToken_Success(model);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            connectionManager?.RefreshToken_Failed();
            // Upper-casing makes "e0007" match too. A null model or error code skips the dialog
            // and falls through to the field error.
            if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
            {
                ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { }, false, null);
                return;
            }
            // A null model gives a null message here.
            ViewHelper.SetInvalidShowError(postcodeLayout, postcode, model?.Message);
        }
    }
}
