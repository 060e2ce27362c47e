/*
 * Shows the account-deletion screen: an explanation, a styled list of features the user would
 * lose, and a delete button. The button's handler records an analytics event and shows an
 * authentication bottom sheet created once in OnCreate. OnDestroy detaches the handler.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using System;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Portrait only, with the keyboard hidden on entry. The window pans rather than resizes when
    /// the keyboard opens.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class MyAccountDeleteActivity : MyAccountBaseActivity
    {
        private ButtonSecondary btn_delete;

        protected override string PageTitle => StringResource.delete_account;
        protected override int ContentViewId => Resource.Layout.activity_delete;
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.DeleteAccount;

        /// <summary>
        /// A single instance, reused for every tap on the delete button.
        /// </summary>
        private MyAccountDeleteAuthenticationBottomSheet myAccountDeleteAuthenticationBottomSheet;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            new CustomToolbar(this, StringResource.manage_account);

            // Each SetStyle call sets the text, size, weight and colour of one view. The
            // explanation uses small text; the list lines below use medium.
            FindViewById<TextviewPrimary>(Resource.Id.textview_deletion_information).SetStyle(this,
                StringResource.if_you_delete_your_account,
                FontSizeType.Small,
                FontFaceType.Normal,
                ColorHelper.BlackHex2A2A2D);

            // The heading of the list is black, while the list items that follow are grey.
            FindViewById<TextviewPrimary>(Resource.Id.textview_lose_access).SetStyle(this,
                StringResource.stay_with_us_to,
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.BlackHex000000);

            FindViewById<TextviewPrimary>(Resource.Id.textview_personalising_track).SetStyle(this,
                "Get personalised tracking",
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.RMGreyHex404044);

            FindViewById<TextviewPrimary>(Resource.Id.textview_send_all_your_items).SetStyle(this,
                StringResource.send_all_your_items_from_one_place,
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.RMGreyHex404044);

            FindViewById<TextviewPrimary>(Resource.Id.textview_arrange_a_parcel).SetStyle(this,
                StringResource.arrange_a_parcel_collection,
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.RMGreyHex404044);

            FindViewById<TextviewPrimary>(Resource.Id.textview_find_your_local_office).SetStyle(this,
                StringResource.find_local_selvetor_services,
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.RMGreyHex404044);

            FindViewById<TextviewPrimary>(Resource.Id.textview_get_help).SetStyle(this,
                StringResource.get_help_when_you_need_it,
                FontSizeType.Medium,
                FontFaceType.Normal,
                ColorHelper.RMGreyHex404044);

            btn_delete = FindViewById<ButtonSecondary>(Resource.Id.btn_delete);
            btn_delete.Text = StringResource.delete_account;
            // The handler is attached here and removed again in OnDestroy.
            btn_delete.Click += DeleteAccount;
            // Created after the views are set up. DeleteAccount's null-conditional call only does
            // nothing if OnCreate never got this far.
            myAccountDeleteAuthenticationBottomSheet = new MyAccountDeleteAuthenticationBottomSheet();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing removes the button's reference to this activity's handler once the
            // activity is destroyed.
            btn_delete.Click -= DeleteAccount;
        }

        private void DeleteAccount(object sender, EventArgs e)
        {
            // The analytics event is recorded on every tap, before authentication and whether or
            // not deletion goes ahead.
            TealiumHelper.TrackEvent(Application, TealiumViewType.DeleteAccount.DeleteAccountEvent);
            // Shown through the support fragment manager under a fixed tag, so the manager can
            // identify the sheet by that tag.
            myAccountDeleteAuthenticationBottomSheet?.Show(SupportFragmentManager, "deleteAuthenticationBottomSheet");
        }
    }
}
