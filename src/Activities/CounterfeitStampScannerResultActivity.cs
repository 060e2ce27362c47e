/*
 * Shows the outcome of one stamp check, passed in as two string extras. The result name is parsed
 * into a StampValidateResult and mapped to a title, description and icon, and the date string
 * fills the "checked on" line. The footer depends on whether the user is anonymous. OnCreate
 * attaches the scan-another click handler and OnDestroy detaches it. That handler only closes this
 * screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The outcome of a stamp check ("counterfeit_stamp_scanner_result", a StampValidateResult
    /// name) and when it was made ("counterfeit_stamp_scanner_date"). Scan another stamp goes back
    /// to the scanner.
    /// </summary>
    [Activity]
    public class CounterfeitStampScannerResultActivity : BaseActivity
    {
        /// <summary>
        /// Callers put the result as the name of a StampValidateResult member; a missing or
        /// unrecognised name fails TryParse below.
        /// </summary>
        public const string KeyResult = "counterfeit_stamp_scanner_result";
        public const string KeyDate = "counterfeit_stamp_scanner_date";

        private ButtonPrimary btnScanAnother;

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_counterfeit_stamp_scanner_result);
            new CustomToolbar(this, StringResource.stamp_scanner);

            // The layout holds both footers: anonymous users keep the guest footer and the normal
            // one is hidden, and signed-in users get the reverse.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                FindViewById<View>(Resource.Id.footer).Visibility = ViewStates.Gone;
                guestFooter = new GuestFooter(this, thisViewType);
            }
            else
            {
                FindViewById<View>(Resource.Id.guest_footer).Visibility = ViewStates.Gone;
                footer = new Footer(this, thisViewType);
            }

            // If parsing fails, result keeps the enum's default value. That value reaches the
            // fallback row unless it is one of the three named cases.
            Enum.TryParse(Intent.GetStringExtra(KeyResult), out StampValidateResult result);
            // For example, an extra of "E0V4" gives the already-used texts with the exclamation
            // icon. Any member other than I0V1, E0V3 or E0V4 gives the "couldn't check" texts.
            var (title, description, image) = result switch
            {
                StampValidateResult.I0V1 => (StringResource.this_stamp_is_genuine, StringResource.the_barcode_matches_one_of_our_stamps_, Resource.Drawable.ico_check),
                StampValidateResult.E0V3 => (StringResource.we_dont_recognise_this_stamp, StringResource.it_may_be_counterfeit_, Resource.Drawable.ic_error_exclamation),
                StampValidateResult.E0V4 => (StringResource.this_stamp_has_already_been_used, StringResource.a_stamp_can_only_be_used_once_, Resource.Drawable.ic_error_exclamation),
                _ => (StringResource.we_couldnt_check_this_stamp, StringResource.something_went_wrong_, Resource.Drawable.ic_error_exclamation)
            };

            FindViewById<ImageView>(Resource.Id.iv_result).SetImageResource(image);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_result_title), title, FontSizeType.Heading1H1, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_result_description), description, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.RMGreyHex4B4D50);
            // If the date extra is missing, string.Format puts an empty string where the date
            // would go.
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_result_date), string.Format(StringResource.checked_on_0, Intent.GetStringExtra(KeyDate)), FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.RMGreyHex4B4D50);

            btnScanAnother = FindViewById<ButtonPrimary>(Resource.Id.btn_scan_another_stamp);
            btnScanAnother.Text = StringResource.scan_another_stamp;
            btnScanAnother.Click += ScanAnotherClick;
        }

        private void ScanAnotherClick(object sender, EventArgs e)
        {
            // Closes this screen without setting a result, so the screen that opened it is shown
            // again.
            TransitionHelper.Finish(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the handler that OnCreate attached.
            btnScanAnother.Click -= ScanAnotherClick;
        }
    }
}
