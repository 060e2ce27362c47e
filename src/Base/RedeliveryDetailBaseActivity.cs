/*
 * Base for redelivery detail screens. OnCreate calls the subclass's SetContentView, then shows the
 * guest footer for anonymous users or builds the home footer, with an optional leave-page
 * confirmation, and makes a tap on the background dismiss the keyboard. The connection manager is
 * created on first access. As the anonymous-login client it forwards refresh results, sends 401
 * responses to a guest unauthorised dialog and the guest-limit code to a login prompt, and
 * otherwise shows the server's title and message or default text.
 */
using Android.OS;
using Android.Widget;
using Android.Views;
using System;
using Library.SelveTor.Portable.Interfaces;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.Dialogs;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.HelperGeneral;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.Base
{
    [Android.App.Activity]
    public abstract class RedeliveryDetailBaseActivity : BaseActivity, INetworkAndHttpClient<AnonLoginResultModel>
    {
        private LinearLayout linear_background;
        protected ScrollView scroll_view_main;
        protected abstract bool DisplayWarningOnNavigateAway { get; }
        private RedeliveryConnectionManager _connectionManager;
        protected DialogOptions NavigateAwayDialogOptions;

        protected abstract void SetContentView();

        /// <summary>
        /// Created on first use, so the getter never returns null after it runs and the
        /// null-conditional calls below always reach the manager.
        /// </summary>
        protected RedeliveryConnectionManager ConnectionManager
        {
            get
            {
                if (_connectionManager == null)
                {
                    _connectionManager = new RedeliveryConnectionManager(this);
                }
                return _connectionManager;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The subclass layout has to be in place before any of the FindViewById calls below.
            SetContentView();

            if (LoginTokenHelper.IsAnonymousUser)
            {
                // For guests, each footer is changed only if its view exists in the subclass
                // layout. SetGuestFooter runs only when the guest footer view is found.
                FrameLayout frameLayoutLogin = FindViewById<FrameLayout>(Resource.Id.redelivery_detail_footer);
                if (frameLayoutLogin != null)
                {
                    frameLayoutLogin.Visibility = ViewStates.Gone;
                }

                FrameLayout frameLayoutGuest = FindViewById<FrameLayout>(Resource.Id.redelivery_detail_guest_footer);
                if (frameLayoutGuest != null)
                {
                    frameLayoutGuest.Visibility = ViewStates.Visible;
                    SetGuestFooter();
                }
            }
            else
            {
                SetFooter();
            }

            scroll_view_main = FindViewById<ScrollView>(Resource.Id.scroll_view_main);
            linear_background = FindViewById<LinearLayout>(Resource.Id.linear_background);
            if (linear_background != null)
            {
                linear_background.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
                linear_background.Click += BackgroundClick;
                linear_background.ImportantForAccessibility = ImportantForAccessibility.No;
            }
        }

        private void SetFooter()
        {
            footer = new Footer(this, FooterViewType.Home);

            // When the warning is off, NavigateAwayDialogOptions stays null, so subclasses that
            // read it must allow for that.
            if (DisplayWarningOnNavigateAway)
            {
                NavigateAwayDialogOptions = new DialogOptions()
                {
                    Title = null,
                    Body = StringResource.are_you_sure_you_want_to_leave_redelivery_journey,
                    ReleaseHoldActionName = StringResource.leave_this_page,
                    NegativeActionName = StringResource.cancel
                };

                // The hold is attached to the footer and carries the leave and cancel labels set
                // above.
                NavigateAwayDialogHold dialogHold = new NavigateAwayDialogHold(NavigateAwayDialogOptions);

                footer.AddExecuteHold(dialogHold);
            }
        }

        /// <summary>
        /// Virtual so a subclass can build a different guest footer.
        /// </summary>
        protected virtual void SetGuestFooter()
        {
            guestFooter = new GuestFooter(this, FooterViewType.GuestRedelivery);
        }

        protected override void OnDestroy()
        {
           
            base.OnDestroy();
            // Removes the handler added in OnCreate so the view no longer holds a reference to
            // this activity.
            if (linear_background != null)
            {
                linear_background.Click -= BackgroundClick;
            }
        }

        private void BackgroundClick(object sender, EventArgs e)
        {
            KeyboardHelper.DismissKeyboard(this);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.Success(AnonLoginResultModel model)
        {
            ConnectionManager?.RefreshToken_Success(model);
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.UnauthorisedRequest(string responseString)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                ShowGuestRedeliveryUnauthorisedDialog(responseString);
            }
            else
            {
                // An explicit interface member cannot be reached as this.UnauthorisedRequest, so
                // this call goes to the class's own method and does not recurse.
                this.UnauthorisedRequest(null);
            }
        }

        void INetworkAndHttpClient<AnonLoginResultModel>.FailedNetwork(NetworkError model)
        {
            ConnectionManager?.RefreshToken_Failed();

            // The exact string "401" is checked before the guest-limit code, and its message may
            // be null when it is passed on.
            if (model?.ErrorCode != null && model.ErrorCode == "401")
            {
                ShowGuestRedeliveryUnauthorisedDialog(model?.Message);
                return;
            }

            if (model?.ErrorCode?.ToUpperInvariant() == "E0007")
            {
                ShowLoginRegisterDialog(StringResource.you_have_used_all_of_your_guest_, StringResource.guest_users_have_limited_attempts_per_day_, () => { }, false, null);
                return;
            }

            // A blank title or message falls back to the default oops and something-went-wrong
            // strings. OK closes with an empty action.
            var _dialog = new TooltipDialog(this, string.IsNullOrWhiteSpace(model?.Title) ? StringResource.oops : model?.Title, string.IsNullOrWhiteSpace(model?.Message) ? StringResource.something_went_wrong_please_ : model?.Message, null, null, false);

            _dialog.AddPositiveButton(this, StringResource.ok, () => { });

            _dialog.Show();
        }
    }
}
