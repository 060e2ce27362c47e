/*
 * Shows a contact panel whose button starts an email with a fixed subject, an empty body and the
 * support address as the only recipient. Close goes through the host activity's CloseSupport,
 * which pops the back stack entry added when support opened, so the view that was under support
 * returns.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRegistration.Views;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// Support for a registration that could not finish: an email to the help team, written in
    /// the device's mail app.
    /// </summary>
    public class RegistrationSupportFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_registration_support, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_support_title), StringResource.contact_us, FontSizeType.Heading4Normal, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_support_message), StringResource.send_us_an_email_and_we_ll_help_you_register, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            var email = view.FindViewById<ButtonPrimary>(Resource.Id.btn_registration_support_email);
            email.Text = StringResource.email_us;
            // The send is awaited inside the click handler, and the body is left empty for the
            // user to write.
            email.Click += async (s, e) => await new EmailService().SendEmailAsync(StringResource.help_registering_for_the_app, string.Empty,
                new List<string> { StringResource.support_email_address });

            view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_support_close).SetTextLink(StringResource.close, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12,
                () => (Activity as IRegResultFragmentsNavigation)?.CloseSupport());
            return view;
        }
    }
}
