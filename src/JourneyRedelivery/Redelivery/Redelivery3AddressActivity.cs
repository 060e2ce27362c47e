/*
 * Runs the address search step of a redelivery booking. It loads an overlay layout, adds a toolbar
 * and places an address search fragment that uses one lazily created InflightConnectionManager.
 * The activity also receives callbacks from two network clients. The neighbour check either moves
 * on to Redelivery8CheckActivity or shows a tooltip. The anonymous token refresh reports its
 * outcome back to the connection manager before any error dialog is shown.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using SelveTor.Droid.Base;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.JourneyRegistration.ViewModels;
using SelveTor.Droid.Registration.Views;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Managers;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    /// <summary>
    /// AdjustPan keeps the window size and pans it when the keyboard opens, while StateHidden keeps
    /// the keyboard closed when the activity starts.
    /// </summary>
    [Android.App.Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    internal class Redelivery3AddressActivity : RedeliveryDetailBaseActivity,
                                     INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>,
                                     INetworkAndHttpClient<AnonLoginResultModel>
    {
        /// <summary>
        /// Created on first access through the property below, so the search fragment and the token
        /// callbacks share one instance owned by this activity.
        /// </summary>
        private InflightConnectionManager _inflightConnectionManager;

        protected override bool DisplayWarningOnNavigateAway => true;
        private InflightConnectionManager InflightConnectionManager
        {
            get
            {
                if(_inflightConnectionManager == null)
                {
                    _inflightConnectionManager = new InflightConnectionManager(this);
                }

                return _inflightConnectionManager;
            }
        }
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery_AddressOnCard;

        protected override void SetContentView()
        {
            SetContentView(Resource.Layout.LayoutRedeliveryRegistrationOverlayFragmentParent);

            new CustomToolbar(this, StringResource.book_a_redelivery);

            // The fragment gets the same manager instance that the token refresh callbacks below
            // report to.
            var redeliveryAddressSearchFragment = new RedeliveryAddressSearchFragment<RedeliveryAddressSearchViewModel>(InflightConnectionManager);
            // The tag lets this fragment be found again later through
            // SupportFragmentManager.FindFragmentByTag.
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.overlayFragmentParentContainerLayout,
                                                          redeliveryAddressSearchFragment,
                                                          "fragment_address_search").Commit();
        }


        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.Success(RedeliveryInflightOptionsNeighbourModel model)
        {
            // A matching address moves on to the check step. A mismatch only shows the tooltip,
            // and its OK button does nothing, so the user stays on the search screen.
            if (model.Matches)
            {
                HelperUI.TransitionHelper.StartActivity<Redelivery8CheckActivity>(this, FooterViewType.None, Enums.TransitionAnimationType.None);
            }
            else
            {   // Not a neighbour
                var neighbourFailDialog = new TooltipDialog(this, null, StringResource.the_delivery_office_holding_);
                neighbourFailDialog.AddPositiveButton(this, StringResource.ok, () => { });
                neighbourFailDialog.Show();
            }
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsNeighbourModel>.FailedNetwork(NetworkError model)
        {
            // The dialog shows the network error's own title and message, with no fallback text.
            var neighbourCheckFailedDialog = new TooltipDialog(this, model.Title, model.Message);
            neighbourCheckFailedDialog.AddPositiveButton(this, StringResource.ok, () => { });
            neighbourCheckFailedDialog.Show();
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            // Hands the refreshed token back to the manager.
            InflightConnectionManager?.RefreshToken_Success(model);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.UnauthorisedRequest(string responseString)
        {
            // Guest users get the guest redelivery dialog with the raw response, while signed-in
            // users go through the base UnauthorisedRequest handling.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                ShowGuestRedeliveryUnauthorisedDialog(responseString);
            }
            else
            {
                UnauthorisedRequest();
            }
        }
        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            // The manager is told about the failed refresh first, whichever dialog follows.
            InflightConnectionManager?.RefreshToken_Failed();

            // An error code of exactly "401" counts as unauthorised and shows the guest dialog.
            // Any other code, or none, goes to the generic tooltip.
            if (model?.ErrorCode != null && model.ErrorCode == "401")
            {
                ShowGuestRedeliveryUnauthorisedDialog(model?.Message);
            }
            else
            {
                // A blank title falls back to the oops string and a blank message to the generic
                // error string. For example, an error with title "" and message "Timeout" shows
                // oops over "Timeout".
                var tooltip = new TooltipDialog(this, string.IsNullOrWhiteSpace(model?.Title) ? StringResource.oops : model?.Title, string.IsNullOrWhiteSpace(model?.Message) ? StringResource.something_went_wrong_please_ : model?.Message);
                tooltip.AddPositiveButton(this, StringResource.ok, () => { });
                tooltip.Show();
            }
        }
    }
}
