/*
 * Builds the More tab's list of six menu rows. Row wraps each Action as a click handler for
 * OtherServicesAdapter. Help and account open their activities directly. The other four rows use
 * InternalJourneyLink actions chosen by JourneyType. A boolean intent flag decides whether the
 * toolbar shows a back button. The flag is read once, then handed to IntentHelper.ClearKey.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.OtherServices;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The More tab: help and support, the account menu and the app's other services. Opened from
    /// a message it shows a back button instead of being a tab's root.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class OtherServicesActivity : BaseActivity
    {
        /// <summary>
        /// A boolean extra; if it is absent, the screen shows without a back button, as the tab's
        /// root.
        /// </summary>
        public const string KeyCameHereFromMessageScreen = "cameHereFromMessageScreen";

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.More;

        protected override InformationMessagePageIds PageId => InformationMessagePageIds.MoreScreen;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_other_services);
            bool fromMessage = Intent.GetBooleanExtra(KeyCameHereFromMessageScreen, false);
            IntentHelper.ClearKey(Intent, KeyCameHereFromMessageScreen);
            // The toolbar's back button and the left image both follow the same flag.
            new CustomToolbar(this, StringResource.more, showBackButton: fromMessage);
            FindViewById<ImageView>(Resource.Id.iv_left).Visibility = fromMessage ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            // The footer is the More footer whether or not the screen was opened from a message.
            footer = new Footer(this, FooterViewType.More);

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_other_services);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(new OtherServicesAdapter(this, new List<OtherServicesMenuModel>
            {
                Row(StringResource.help_and_support, StringResource.get_help_when_you_need_it, () => TransitionHelper.StartActivity<HelpAndSupportActivity>(this, FooterViewType.HelpAndSupport)),
                Row(StringResource.account, StringResource.settings_feedback_and_legal, () => TransitionHelper.StartActivity<AccountActivity>(this, FooterViewType.More)),
                Row(StringResource.find_services_near_you, StringResource.find_your_nearest_postbox_, InternalJourneyLink.CreateInternalJourneyAction(this, FooterViewType.More, JourneyType.ServicesNearYou)),
                Row(StringResource.redirect_your_mail, StringResource.moving_home_redirect_your_mail, InternalJourneyLink.CreateInternalJourneyAction(this, FooterViewType.More, JourneyType.RedirectYourMail)),
                Row(StringResource.pay_a_fee, StringResource.pay_a_fee_to_receive_your_item, InternalJourneyLink.CreateInternalJourneyAction(this, FooterViewType.More, JourneyType.PayAFee)),
                Row(StringResource.counterfeit_stamp_scanner, StringResource.check_a_stamp_is_genuine, InternalJourneyLink.CreateInternalJourneyAction(this, FooterViewType.More, JourneyType.CounterfeitStampScanner))
            }));
        }

        /// <summary>
        /// Adapts a plain Action to the click-handler signature and ignores the sender and event
        /// arguments. A null action makes the click do nothing.
        /// </summary>
        private static OtherServicesMenuModel Row(string title, string description, System.Action action)
        {
            return new OtherServicesMenuModel { Title = title, Description = description, ClickEvent = (s, e) => action?.Invoke() };
        }
    }
}
