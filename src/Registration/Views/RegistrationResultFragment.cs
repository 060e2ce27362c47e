/*
 * Builds an error panel from the IErrorContent passed to the constructor: title, message, an
 * action button, and a close link shown only when the error allows it. The action button awaits
 * the error's own action, so what it does is decided by whoever built the error. The close link
 * removes this fragment directly. The contact link asks the host activity, when it implements
 * IRegResultFragmentsNavigation, to open support.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// Shows why the registration could not finish, with the error's action, a way to close it
    /// when the error allows, and a link to support (through the activity's
    /// IRegResultFragmentsNavigation).
    /// </summary>
    public class RegistrationResultFragment : Fragment
    {
        private readonly IErrorContent error;

        public RegistrationResultFragment(IErrorContent error)
        {
            this.error = error;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_registration_result, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_result_title), error.ErrorTitle, FontSizeType.Heading4Normal, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_result_message), error.ErrorMessage, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            var action = view.FindViewById<ButtonPrimary>(Resource.Id.btn_registration_result_action);
            action.Text = error.ErrorActionName;
            action.Click += async (s, e) => await error.ErrorActionAsync();

            var close = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_result_close);
            close.Visibility = error.ErrorCanClose ? ViewStates.Visible : ViewStates.Gone;
            // The fragment is removed without touching the back stack, matching how the activity
            // shows it without adding a back stack entry.
            close.SetTextLink(StringResource.close, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, () => Activity.SupportFragmentManager.BeginTransaction().Remove(this).Commit());

            view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_result_support).SetTextLink(StringResource.contact_us, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12,
                () => (Activity as IRegResultFragmentsNavigation)?.NavigateToSupport());
            return view;
        }
    }
}
