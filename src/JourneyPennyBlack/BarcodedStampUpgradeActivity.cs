/*
 * Presents two options for a barcoded stamp: adding a video message or upgrading to Sunday
 * delivery. OnCreate reads an optional previously selected video id from the launching intent,
 * then builds the toolbar, footer and styled text and wires both buttons. The video button
 * forwards that id to PB2AddVideoActivity, the upgrade button opens PB5WebviewActivity, and the
 * back action goes to PB0BarcodedStampActivity. Button labels come from the PennyBlackManager
 * options when present, otherwise from fixed string resources.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyPennyBlack
{
    [Activity]
    public class BarcodedStampUpgradeActivity : BaseActivity
    {
        Android.Widget.ImageView iv_stamp;
        ButtonPrimary btn_add_a_video_message;
        ButtonSecondary btn_upgrade_to_sunday_delivery;
        TextviewPrimary tv_title, tv_description;
  
        /// <summary>
        /// Id carried over from the launching intent; it stays null when the extra is absent, and
        /// it is forwarded to the video screen only when it has non-blank text.
        /// </summary>
        private string? _previouslySelectedVideoId;
        /// <summary>
        /// Returns null, so this screen supplies no view type for render tracking.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// Extra key used both to read the id here and to pass it on to PB2AddVideoActivity, so the
        /// two screens share one key.
        /// </summary>
        public const string KeyPreviouslySelectedVideoId = "KeyPreviouslySelectedVideoId";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The id is copied into the field before the key is cleared from the intent, so later
            // clicks still have it even though the intent no longer carries it.
            if (IntentHelper.ContainsKey(Intent, KeyPreviouslySelectedVideoId))
            {
                _previouslySelectedVideoId = Intent?.GetStringExtra(KeyPreviouslySelectedVideoId);
                IntentHelper.ClearKey(Intent, KeyPreviouslySelectedVideoId);
            }

            SetContentView(Resource.Layout.barcodedstampupgradelayout);

            new CustomToolbar(this, StringResource.back, null, null, false, BackAction);

            footer = new Footer(this, thisViewType);

            iv_stamp = FindViewById<ImageView>(Resource.Id.iv_stamp);
            iv_stamp.SetImageResource(Resource.Drawable.img_scanbarcode);

            tv_title = FindViewById<TextviewPrimary>(Resource.Id.tv_title);
            FontHelper.SetStyle(this, tv_title, StringResource.what_would_you_like_to_do_, FontSizeType.Heading1H1, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            btn_add_a_video_message = FindViewById<ButtonPrimary>(Resource.Id.btn_add_a_video_message);
            // The null-conditional chain falls back to the fixed string when the manager instance,
            // the option or its text is null.
            btn_add_a_video_message.Text = PennyBlackManager.Instance?.AddVideoMessageOption?.Text ?? StringResource.add_a_video_message;
            btn_add_a_video_message.Click += AddAVideoMessageClick;

            btn_upgrade_to_sunday_delivery = FindViewById<ButtonSecondary>(Resource.Id.btn_upgrade_to_sunday_delivery);
            btn_upgrade_to_sunday_delivery.Text = PennyBlackManager.Instance?.UpgradeToSundayDeliveryOption?.Text ?? StringResource.upgrade_to_sunday_delivery;
            btn_upgrade_to_sunday_delivery.Click += UpgradeToSundayDeliveryClick;

            tv_description = FindViewById<TextviewPrimary>(Resource.Id.tv_description);
            FontHelper.SetStyle(this, tv_description, StringResource.add_a_video_message_for_your_recipient_or_upgrade_your_stamp_, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.RMGreyHex4B4D50);
        }

        private void BackAction()
        {
            // Back does not just finish this screen; it navigates to PB0BarcodedStampActivity with
            // the Track footer selected.
            TransitionHelper.StartActivityClearSingleTop<PB0BarcodedStampActivity>(this, FooterViewType.Track, TransitionAnimationType.None);
        }

        private void AddAVideoMessageClick(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(PB2AddVideoActivity));

            // A null, empty or whitespace id is not put into the intent at all, so the next screen
            // sees the key as absent.
            if (!string.IsNullOrWhiteSpace(_previouslySelectedVideoId))
            {
                intent.PutExtra(KeyPreviouslySelectedVideoId, _previouslySelectedVideoId);
            }

            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        private void UpgradeToSundayDeliveryClick(object sender, EventArgs e)
        {
            TransitionHelper.StartActivity<PB5WebviewActivity>(this, thisViewType, TransitionAnimationType.None);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handlers that OnCreate subscribed, one for each button.
            btn_add_a_video_message.Click -= AddAVideoMessageClick;
            btn_upgrade_to_sunday_delivery.Click -= UpgradeToSundayDeliveryClick;
        }
    }
}
