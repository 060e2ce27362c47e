/*
 * Builds the More screen of account options. It styles the row titles, and each row records an
 * analytics event before opening its own screen; there are also logout and see-what's-new actions.
 * Every navigation row starts its target activity with the SingleTop and ClearTop flags, while
 * sustainability opens as a dialog fragment instead. Logout asks for confirmation in a dialog
 * before the inherited LogUserOut runs. OnDestroy detaches the one handler that was attached by
 * method name.
 */
using System;
using System.Web;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.GreenCredentials;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.JourneyOnboarding;
using SelveTor.Droid.JourneyTrackAnItem;
using SQLite;
using SelveTor.Droid.WebViewClients;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class AccountActivity : BaseActivity
    {
        LinearLayoutSingleClick ll_logout;

        /// <summary>
        /// Identifies this page to the base class as the More screen. Analytics also tracks it as
        /// the More view when it renders.
        /// </summary>
        protected override InformationMessagePageIds PageId => InformationMessagePageIds.MoreScreen;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.More;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.layout_account);
            var toolbar = new CustomToolbar(this, StringResource.account, null, null, false, null, true);

            // The footer is built with the More tab type instead of with thisViewType.
            footer = new Footer(this, FooterViewType.More);
            // Each call sets a row's text from its string resource, along with size, weight and
            // colour. Only the logout label uses red; the others use the dark text colour.
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.manage_account_service_title), StringResource.manage_account, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.settings_service_title), StringResource.settings, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.purchase_history_service_title), StringResource.purchase_history, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.accessibility_and_legal), StringResource.accessibility_and_legal, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.feedback), StringResource.feedback, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.sustainability), StringResource.sustainability, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.log_out_text), StringResource.logout, FontSizeType.Subtitle1, FontFaceType.Medium, ColorHelper.RedHexD40918);

            // Each row first records its analytics event and then starts its screen. With ClearTop
            // and SingleTop, an existing copy of that activity in the task is brought to the front
            // and the screens above it are cleared, rather than a new copy being stacked.
            FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_manage_account).Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.MyAccountEvent);
                var intent = new Intent(this, typeof(ManageAccountActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            };

            FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_settings).Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.SettingsEvent);
                var intent = new Intent(this, typeof(SettingsActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            };

            FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_purchase_history).Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.PurchaseHistoryEvent);
                var intent = new Intent(this, typeof(MyHistoryActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            };

            FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_accessibility).Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.LegalEvent);
                var intent = new Intent(this, typeof(LegalActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            };

            FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_feedback).Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.FeedbackEvent);
                var intent = new Intent(this, typeof(SurveyActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                TransitionHelper.StartActivity(this, intent, thisViewType);
            };

            // Hidden when the manager's banner flag is off. The click handler below is still
            // attached, but a gone view receives no taps.
            var greenCredentialsButton = FindViewById<LinearLayoutSingleClick>(Resource.Id.ll_green_credentials);
            if (!GreenCredentialsManager.Instance.ShowTrackAnItemBanner)
            {
                greenCredentialsButton.Visibility = ViewStates.Gone;
            }

            greenCredentialsButton.Click += (c, e) =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.More.SustainabilityEvent);
                // Shown as a dialog fragment through a new transaction, under a tag that the
                // fragment manager can look it up by.
                var transaction = this.SupportFragmentManager.BeginTransaction();
                var fragment = new TrackAnItemGreenCredentialsFragment();
                fragment.Show(transaction, "green_credentials_fragment");
            };

            // Kept in a field, unlike the other rows, so that OnDestroy can remove the LogoutClick
            // handler.
            ll_logout = FindViewById<SelveTor.Droid.CustomWidgets.LinearLayoutSingleClick>(Resource.Id.ll_log_out);
            ll_logout.Click += LogoutClick;


            var seeWhatsNewBtn = FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.see_whats_new);
            // Draws the label as a link in two reds and runs SeeWhatsNewClick when it is tapped.
            seeWhatsNewBtn.SetTextLink(StringResource.see_whats_new, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, SeeWhatsNewClick);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only LogoutClick is detached; no reference is kept to the lambda handlers, so they
            // cannot be removed this way.
            ll_logout.Click -= LogoutClick;
        }

        /// <summary>
        /// Builds a browser intent for the account URL and starts it, so the page opens outside the
        /// app.
        /// </summary>
        void OpenLinkMyAccount()
        {
            var intent = LinkHelper.GetBrowserIntent(UrlStringResource.my_account);
            StartActivity(intent);
        }
        /// <summary>
        /// Runs from the confirmation dialog's positive button. The logout event is tracked before
        /// the inherited LogUserOut acts on this activity.
        /// </summary>
        void LogoutUser()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.More.LogoutEvent);
            LogUserOut(this);
        }

        /// <summary>
        /// Starts settings through the generic helper with this screen's view type, without the
        /// flags that the settings row handler sets.
        /// </summary>
        void SettingsClick(object sender, EventArgs e)
        {
            TransitionHelper.StartActivity<SettingsActivity>(this, thisViewType);
        }
        /// <summary>
        /// This handler only asks for confirmation: logout calls LogoutUser, and the cancel button
        /// has no action attached.
        /// </summary>
        private void LogoutClick(object sender, EventArgs e)
        {
            var tooltipDialog = new SelveTor.Droid.Dialogs.TooltipDialog(this, Library.SelveTor.Portable.SharedResources.StringResource.logging_out, Library.SelveTor.Portable.SharedResources.StringResource.if_you_log_out_of_your_account_);
            tooltipDialog.AddPositiveButton(this, Library.SelveTor.Portable.SharedResources.StringResource.logout, LogoutUser);
            tooltipDialog.AddNegativeButton(this, Library.SelveTor.Portable.SharedResources.StringResource.cancel);
            tooltipDialog.Show();
        }

        void SeeWhatsNewClick()
        {
            // Opens OnboardingActivity with the default footer type and no transition animation.
            SelveTor.Droid.HelperUI.TransitionHelper.StartActivity<SelveTor.Droid.JourneyOnboarding.OnboardingActivity>(this, FooterViewType.Default,SelveTor.Droid.Enums.TransitionAnimationType.None);
        }
    }
}
