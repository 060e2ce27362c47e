/*
 * Entry screen for scanning a barcoded stamp, with a scan button and a "show me how it works"
 * link. The scan button records a tracking event and then opens PB1CameraActivity. The link opens
 * PB0OnboardingActivity for a result under RequestCodeShowMe. When that activity returns
 * Result.Ok, OnActivityResult opens the camera through the same ScanABarcodedStamp path, skipping
 * the button's tracking event. Any other request code or result leaves the user on this screen.
 */
using System;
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
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyPennyBlack
{
    [Activity]
    public class PB0BarcodedStampActivity : BaseActivity
    {
        LinearLayout ll_iv_onboarding;
        ImageView iv_onboarding;
        ButtonPrimary btn_scan;
        TextviewPrimary tv_scanbarcode_title, tv_scanbarcode_description, tv_show_me_how_it_works;

        /// <summary>
        /// Request code that OnActivityResult matches to recognise the return from onboarding; only
        /// its equality with the code passed to StartActivityForResult matters.
        /// </summary>
        const int RequestCodeShowMe = 800;

        /// <summary>
        /// Unlike the onboarding and upgrade screens, this screen names a view type for render
        /// tracking.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.ScanYourBarcodedStamp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.pb0_barcodedstampactivity_layout);

            new CustomToolbar(this, StringResource.scan_your_stamp);

            footer = new Footer(this, thisViewType);

            ll_iv_onboarding = FindViewById<LinearLayout>(Resource.Id.ll_iv_onboarding);
            ll_iv_onboarding.SetBackgroundColor(ColorHelper.TintDarkPinkHexD87889);

            iv_onboarding = FindViewById<ImageView>(Resource.Id.iv_onboarding);
            iv_onboarding.SetImageResource(Resource.Drawable.img_scanbarcode);

            tv_scanbarcode_title = FindViewById<TextviewPrimary>(Resource.Id.tv_scanbarcode_title);
            FontHelper.SetStyle(this, tv_scanbarcode_title, StringResource.scan_your_barcoded_stamp, FontSizeType.Heading1H1, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            btn_scan = FindViewById<ButtonPrimary>(Resource.Id.btn_scan);
            btn_scan.Text = StringResource.scan_a_barcoded_stamp;
            btn_scan.Click += ScanABarcodeClick;

            tv_show_me_how_it_works = FindViewById<TextviewPrimary>(Resource.Id.tv_show_me_how_it_works);
            // Styled tappable text whose tap runs ShowMeHowItWorksAction; two colours are passed
            // along with the callback.
            tv_show_me_how_it_works.SetTextLink(StringResource.show_me_how_it_works, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, ShowMeHowItWorksAction, null, true, true);

            tv_scanbarcode_description = FindViewById<TextviewPrimary>(Resource.Id.tv_scanbarcode_description);
            FontHelper.SetStyle(this, tv_scanbarcode_description, StringResource.scan_your_barcoded_stamp_to_see, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.RMGreyHex4B4D50);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only the scan button subscribed a Click handler in OnCreate, so only it is detached;
            // the link was given an action instead of an event subscription.
            btn_scan.Click -= ScanABarcodeClick;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Both checks are needed: closing onboarding with its Close button finishes without
            // setting Result.Ok, so only the Get started path leads on to the scan.
            if (requestCode == RequestCodeShowMe && resultCode == Result.Ok)
            {
                ScanABarcodedStamp();
            }
        }

        private void ShowMeHowItWorksAction()
        {
            var intent = new Intent(this, typeof(PB0OnboardingActivity));
            TransitionHelper.StartActivityForResult(this, intent, RequestCodeShowMe, FooterViewType.Track, Enums.TransitionAnimationType.None);
        }

        /// <summary>
        /// Shared by the button click and the onboarding result, so both reach the camera the same
        /// way.
        /// </summary>
        private void ScanABarcodedStamp()
        {
            TransitionHelper.StartActivity<PB1CameraActivity>(this, thisViewType, TransitionAnimationType.None);
        }

        private void ScanABarcodeClick(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(this.Application, TealiumViewType.ScanYourBarcodedStamp.ScanABarcodedStampEvent);
            ScanABarcodedStamp();
        }
    }
}
