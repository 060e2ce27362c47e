/*
 * Shows a portrait-only screen telling the user that a verification email was sent to the address
 * passed in the launching intent. The address is read from an intent extra and the key is then
 * passed to IntentHelper.ClearKey. The address is formatted into the description text. Close
 * finishes the activity. The "having trouble" link opens a help address in the external browser
 * and shows a tooltip when that call reports success.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Microsoft.Maui.ApplicationModel;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;


namespace SelveTor.Droid.JourneyLogin
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan | Android.Views.SoftInput.StateHidden)]
    public class VerifyEmailActivity : Base.BaseActivity
    {
        /// <summary>
        /// This is the intent extra key callers use to pass the address. It is a public static
        /// field, not a constant, so it can be reassigned.
        /// </summary>
        public static string KeyEmailToVerify = "key_email_to_verify";
        private ButtonNoBackground btn_close;
        private Android.Widget.ImageView iv_logo;
        private string email_to_verify;
        /// <summary>
        /// The base activity is given VerifyEmail as this screen's view type for tracking.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.VerifyEmail;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_verify_email);

            // If the extra is absent, email_to_verify stays null, and string.Format renders a null
            // argument as empty text in the description.
            if (IntentHelper.ContainsKey(Intent, KeyEmailToVerify))
            {
                email_to_verify = Intent.GetStringExtra(KeyEmailToVerify);
                IntentHelper.ClearKey(Intent, KeyEmailToVerify);
            }

            btn_close = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            FontHelper.SetStyle(this, btn_close, StringResource.close, FontSizeType.Small, FontFaceType.Regular, ColorHelper.RedHexD40918);
            btn_close.Click += (c, e) => { 
                Finish();
            };

            iv_logo = FindViewById<Android.Widget.ImageView>(Resource.Id.verify_email_icon);
            iv_logo.SetImageResource(Resource.Drawable.ic_mobile_and_email);

            FontHelper.SetStyle(this, FindViewById<Android.Widget.TextView>(Resource.Id.txt_title), StringResource.almost_there, FontSizeType.Medium, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<Android.Widget.TextView>(Resource.Id.txt_sub), StringResource.to_improve_your_account_security_, FontSizeType.Extral, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<Android.Widget.TextView>(Resource.Id.txt_desc), string.Format(StringResource.we_ve_sent_an_email_to_, email_to_verify), FontSizeType.Extral, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<Android.Widget.TextView>(Resource.Id.txt_15min), StringResource.it_may_take_up_to_15_minutes_for_the_email_to_arrive_, FontSizeType.Extral, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The link uses red text with warm red as its second colour and calls
            // OpenHavingTroubleHelp when tapped.
            FindViewById<TextviewPrimary>(Resource.Id.txt_trouble).SetTextLink(StringResource.having_trouble, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, OpenHavingTroubleHelp, null, true, true);
        }

        private void OpenHavingTroubleHelp()
        {
            // The call's result is used directly as a bool, and the tooltip is shown only when it
            // is true.
            var success = LinkHelper.BrowserOpenAsync(UrlStringResource.having_trouble, BrowserLaunchMode.External);
            if (success)
                TooltipDialog.Show(this, null, StringResource.please_make_sure_your_device_has_);
        }

    }
}
