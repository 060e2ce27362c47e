/*
 * Serves as the shared base for the in-flight redelivery screens. It sets up the layout and footer
 * and keeps one connection manager that submits the chosen redelivery option. It also handles the
 * callbacks for that submission and for the anonymous token refresh. A subclass calls
 * StartOptionsPostAsync, which stores the safeplace location and hands the request to the manager;
 * the manager is built with this activity, which implements both callback interfaces. The
 * isFromBookARedelivery flag is restored in OnCreate and saved again in OnSaveInstanceState. Both
 * the flag and the stored location are read only when the submission succeeds.
 */
namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    using System.Threading.Tasks;
    using SelveTor.Droid.Activities;
    using SelveTor.Droid.Base;
    using SelveTor.Droid.ConnectionManager;
    using SelveTor.Droid.Enums;
    using SelveTor.Droid.HelperGeneral;
    using SelveTor.Droid.HelperUI;
    using Library.SelveTor.Portable.Enums;
    using Library.SelveTor.Portable.Interfaces;
    using Library.SelveTor.Portable.Models.Login;
    using Library.SelveTor.Portable.Models.WebService;
    using Library.SelveTor.Portable.SharedResources;
    using Library.SelveTor.Portable.Tealium;
    using Library.SelveTor.Portable.Utils;
    using Library.SelveTor.Shared.Encryption;
    using Library.SelveTor.Shared.SqlLite;
    using Library.SelveTor.Shared.Tealium;
    using SelveTor.Droid.JourneyTrackAnItem;
    using SelveTor.Droid.JourneyAnonymous;
    using System;
    using Android.Widget;
    using Android.Content;
    using System.Linq;
    using SelveTor.Droid.Dialogs;

    /// <summary>
    /// Both interfaces are implemented explicitly because they declare members with the same names,
    /// so each Success and FailedNetwork below is bound to its own model type.
    /// </summary>
    public abstract class RedeliveryInflightBaseActivity : BaseActivity, 
        INetworkAndHttpClient<RedeliveryInflightOptionsPostModel>, 
        INetworkAndHttpClient<AnonLoginResultModel>
    {
        /// <summary>
        /// The same key names the Intent extra, the saved-state bundle entry and the extra
        /// forwarded to the thank-you screen.
        /// </summary>
        public static string KeyFromBookARedelivery = "key_from_book_a_redelivery";

        /// <summary>
        /// Subclasses supply the layout, which must be set before the footer lookups in OnCreate
        /// can find their containers.
        /// </summary>
        protected abstract int ContentViewId { get; }

        protected InflightConnectionManager ConnectionManager;

        /// <summary>
        /// Holds the value from the latest StartOptionsPostAsync call until the success callback
        /// forwards it; it is not saved across recreation.
        /// </summary>
        private string _safeplaceLocation;

        protected bool isFromBookARedelivery;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(ContentViewId);

            // The saved bundle is read first, so an Intent extra checked next takes priority over
            // it.
            if (savedInstanceState is not null)
            {
                isFromBookARedelivery = savedInstanceState.GetBoolean(KeyFromBookARedelivery, false);
            }

            if (IntentHelper.ContainsKey(Intent, KeyFromBookARedelivery))
            {
                isFromBookARedelivery = Intent.GetBooleanExtra(KeyFromBookARedelivery, false);
                
                // Clearing the key stops a later recreation from applying the original Intent
                // value over the one restored from the bundle.
                IntentHelper.ClearKey(Intent, KeyFromBookARedelivery);
            }

            // Both branches build the same connection manager and differ only in which footer is
            // shown. Guests get the main footer hidden and the guest footer shown, and each
            // container is null-checked in case the layout lacks it.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                ConnectionManager = new InflightConnectionManager(this);

                var footer = FindViewById<FrameLayout>(Resource.Id.lMainFooterAreaContainer);
                if (footer is not null)
                {
                    footer.Visibility = Android.Views.ViewStates.Gone;
                }

                var guestFooter = FindViewById<FrameLayout>(Resource.Id.lMainGuestFooterAreaContainer);
                if (guestFooter is not null)
                {
                    guestFooter.Visibility = Android.Views.ViewStates.Visible;
                    SetGuestFooter();
                }
            } 
            else
            {
				ConnectionManager = new InflightConnectionManager(this);
				SetFooter();
			}
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Persisting the flag lets the OnCreate restore path rebuild it after the activity is
            // recreated.
            outState.PutBoolean(KeyFromBookARedelivery, isFromBookARedelivery);
        }

        public void ButtonLinkPrivacyNoticeClick()
        {
            TransitionHelper.StartActivity<TermsAndConditionsActivity>(this, thisViewType, TransitionAnimationType.SlideUpDown);
        }

        public async Task StartOptionsPostAsync(string mailpieceId, string postcode, RIOptionsPostOptionDetails optionDetails, RIOptionsPostAddress address, RIOptionsPostSafeplaceDetails safeplace, string safeplaceLocation=null)
        {
            // The location is stored before the await so the success callback can still read it
            // once the request completes.
            _safeplaceLocation = safeplaceLocation;

            await ConnectionManager.StartOptionsSubmitRequestAsync(mailpieceId, postcode, optionDetails, address, safeplace);
        }

        protected virtual void SetFooter()
        {
            footer = new Footer(this, thisViewType);
        }

        protected virtual void SetGuestFooter()
        {
            guestFooter = new GuestFooter(this, FooterViewType.Courier);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            ConnectionManager.RefreshToken_Success(model);
        }
        
        /// <summary>
        /// Anonymous users get the guest unauthorised dialog with the raw response, and signed-in
        /// users fall back to the base unauthorised handling.
        /// </summary>
        void INetworkAndHttpClient<AnonLoginResultModel>.UnauthorisedRequest(string? responseString = null)
        {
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
            // The manager is told the refresh failed before any dialog is shown. A 401 code then
            // leads to the guest dialog, and any other code to a plain message with an OK button.
            ConnectionManager.RefreshToken_Failed();

            if (model?.ErrorCode == "401")
            {
                ShowGuestRedeliveryUnauthorisedDialog(model?.Message);
            }
            else
            {
                var tooltipDialog = new TooltipDialog(
                this,
                null,
                model.Message);

                tooltipDialog.AddPositiveButton(this, StringResource.ok, () => { });

                tooltipDialog.Show();
            }
        }

        /// <summary>
        /// Opens the thank-you screen, carrying the flag, any stored safeplace location and, for
        /// anonymous users, a remaining-usage count.
        /// </summary>
        void INetworkAndHttpClient<RedeliveryInflightOptionsPostModel>.Success(RedeliveryInflightOptionsPostModel model)
        {
            var intent = new Intent(this, typeof(RedeliveryInflightThankYouActivity));

            intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);

            if (!string.IsNullOrWhiteSpace(_safeplaceLocation))
            {
                intent.PutExtra(RedeliveryInflightThankYouActivity.KeySafeplaceLocation, _safeplaceLocation);
            }

            if (LoginTokenHelper.IsAnonymousUser)
            {
                if (isFromBookARedelivery)
                {
                    // When the user came from booking a redelivery, the counter is decreased and
                    // the value it returns is forwarded unchanged.
                    var remainingUsages = new SqlAnonRedeliveryCounter().DecreaseUsageCounter();
                    intent.PutExtra(RedeliveryInflightThankYouActivity.KeyRemainingUsages, remainingUsages);
                }
                else
                {
                    int? usages = new SqlAnonTrackingCount().GetTodayCount();
                    // Remaining is five minus today's count, floored at zero. A count of 3 gives
                    // 2, a count of 7 gives Max(0, -2) = 0, and a null count gives 5.
                    int remaining = usages == null ? 5 : Math.Max(0, 5 - (int)usages);
                    intent.PutExtra(RedeliveryInflightThankYouActivity.KeyRemainingUsages, remaining);
                }
            }

            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsPostModel>.FailedNetwork(NetworkError model)
        {
            // The error is tracked before any dialog is shown. The tracking-page list is checked
            // before the choose-options list, so a code in both lists gets the track-another-item
            // dialog.
            TealiumHelper.TrackError(Application, model);

            if (RedeliveryHelper.GetErrorsThatRedirectToTrackingPagePostRequest().Any(x => x == model.ErrorCode))
            {
                var tooltipDialog = new TooltipDialog(
                    this,
                    model.Title,
                    model.Message);

                tooltipDialog.AddPositiveButton(this, StringResource.track_another_item, () =>
                {
                    // The tracking screen opened depends on whether the user is anonymous, and
                    // both open with the home footer type.
                    if (LoginTokenHelper.IsAnonymousUser)
                    {
                        TransitionHelper.StartActivity<AnonTrackAnItemActivity>(this, FooterViewType.Home);
                    }
                    else
                    {
                        TransitionHelper.StartActivity<TrackAnItemActivity>(this, FooterViewType.Home);
                    }
                });

                tooltipDialog.Show();
            }
            else if (RedeliveryHelper.GetErrorsThatRedirectToChooseOptionsPostRequest().Any(x => x == model.ErrorCode))
            {
                var tooltipDialog = new TooltipDialog(
                    this,
                    model.Title,
                    model.Message);

                tooltipDialog.AddPositiveButton(this, StringResource.back_to_available_options, () =>
                {
                    // Returns the user to the option chooser, clearing screens above it, so they
                    // can pick a different option.
                    TransitionHelper.StartActivityClearSingleTop<RedeliveryInflightChooseOptionActivity>(this, thisViewType);
                });

                tooltipDialog.Show();
            }
            else
            {
                // Any other code gets the server's title and message with a dismiss-only button,
                // leaving the user on this screen.
                var tooltipDialog = new TooltipDialog(
                this,
                model.Title,
                model.Message);

                tooltipDialog.AddPositiveButton(this, StringResource.ok, () => { });

                tooltipDialog.Show();
            }
        }

    }
}
