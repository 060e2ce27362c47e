/*
 * Shows a bottom sheet that explains the customer service point and offers two ways out. The
 * Update address button logs an analytics event, opens the account address screen with the office
 * serialized to JSON, clears dismissPopUp and then dismisses the sheet. Any other dismissal leaves
 * dismissPopUp set, so OnDismiss logs a close event and, when office is non-null, opens the
 * services-near-you results screen for that office. Nothing in this class assigns office, so when
 * it stays null, dismissing opens no results screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using Fragment = AndroidX.Fragment.App.Fragment;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.JourneyMyAccount;
using Library.SelveTor.Shared.Helper;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.JourneyServicesNearYou
{
	/// <summary>
	/// Holds one flag, dismissPopUp, shared between the Update address handler and OnDismiss; it
	/// starts true and is cleared only just before that handler's own Dismiss call.
	/// </summary>
	public class BottomSheetCSPUpdateAddressFragment : BottomSheetDialogFragment
	{
		/// <summary>
		/// Inflates the sheet, sets font, size and colour on each label, and wires both buttons.
		/// The click handlers capture this instance, so office and dismissPopUp are read when a
		/// button is tapped, not when the view is built.
		/// </summary>
		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            Android.Views.View view = inflater.Inflate(Resource.Layout.fragment_bottom_sheet_update_address, container, false);
            var btn_close = view.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            FontHelper.SetStyle(view.Context, btn_close, Library.SelveTor.Portable.SharedResources.StringResource.close, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.RedHexD40918);
            btn_close.ContentDescription = AccessibilityResource.close;
            btn_close.Click += (object c, System.EventArgs e) => {
                this.Dismiss();
            };

            var tvowntxt = view.FindViewById<TextviewPrimary>(Resource.Id.tv_own_txt1);
            FontHelper.SetStyle(view.Context, tvowntxt, StringResource.your_customer_service_point, Library.SelveTor.Portable.Enums.FontSizeType.size38, Library.SelveTor.Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex000000);
            var tvwhat = view.FindViewById<TextviewPrimary>(Resource.Id.tv_what);
            FontHelper.SetStyle(view.Context, tvwhat, Library.SelveTor.Portable.SharedResources.StringResource.what_is_your_customer_service_point, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            var tvcsp = view.FindViewById<TextviewPrimary>(Resource.Id.tv_csp);
            FontHelper.SetStyle(view.Context, tvcsp, Library.SelveTor.Portable.SharedResources.StringResource.your_customer_service_point_is_the_selvetor_office_, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var tvmayclosest = view.FindViewById<TextviewPrimary>(Resource.Id.tv_mayclosest);
            FontHelper.SetStyle(view.Context, tvmayclosest, Library.SelveTor.Portable.SharedResources.StringResource.this_may_not_always_be_the_closest_selvetor_office_, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var tvhow = view.FindViewById<TextviewPrimary>(Resource.Id.tv_how);
            FontHelper.SetStyle(view.Context, tvhow, Library.SelveTor.Portable.SharedResources.StringResource.how_can_i_update_it, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            var tvupdateneeds = view.FindViewById<TextviewPrimary>(Resource.Id.tv_updateneeds);
            FontHelper.SetStyle(view.Context, tvupdateneeds, Library.SelveTor.Portable.SharedResources.StringResource.to_update_it_you_need_to_update_your_default_, Library.SelveTor.Portable.Enums.FontSizeType.size18, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            tvupdateneeds?.SetStringStyleColor(Library.SelveTor.Portable.SharedResources.StringResource.to_update_it_you_need_to_update_your_default_, ColorHelper.BlackHex2A2A2D, "My Account > Address.",true);

            var btnupdateaddress = view.FindViewById<ButtonPrimary>(Resource.Id.update_address);
            btnupdateaddress.Text = Library.SelveTor.Portable.SharedResources.StringResource.update_address;
            btnupdateaddress.Click += (object c, System.EventArgs e) => {
                //Tealium: track event of CustomerServicePointUpdateAddress
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.CSPUpdateAddress.CustomerServicePointUpdateAddressEvent);

                Intent i = new Intent(Activity, typeof(MyAccountAddressActivity));
                // The office is passed as a JSON string under the key officeIntentString, the same
                // key OnDismiss uses for the results screen.
                i.PutExtra("officeIntentString", JsonHelper.Serialize(office));

                TransitionHelper.StartActivity(Activity, i, Library.SelveTor.Portable.Enums.FooterViewType.EmptyFooter, TransitionAnimationType.None);
                // Must be cleared before Dismiss because the OnDismiss that follows checks it.
                // With the flag still true, that OnDismiss would also log the close event and
                // start the results activity on top of the address screen.
                dismissPopUp = false;
                this.Dismiss();
            };

            return view;
        }

        /// <summary>
        /// Opens the sheet fully expanded instead of at the behaviour's default peek height; if
        /// Dialog is not a BottomSheetDialog, the default state is kept.
        /// </summary>
        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Get the bottom sheet dialog
            var dialog = this.Dialog as BottomSheetDialog;
            if (dialog != null)
            {
                dialog.Behavior.State = BottomSheetBehavior.StateExpanded;
            }
        }

        /// <summary>
        /// Runs for every dismissal, including the Close button and cancel gestures. Unless
        /// dismissPopUp was cleared or the fragment state is already saved (for example during
        /// recreation), it logs the close event and, when office is set, opens the
        /// results screen for that office.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Returning here skips the analytics event, the navigation and the trailing Dismiss
            // call; DialogFragment.Dismiss commits a fragment transaction, which throws once state
            // is saved.
            if (IsStateSaved)
            {
                return;
            }
            //Tealium: track event of closing the partial
            if (dismissPopUp)
            {
                Library.SelveTor.Shared.Tealium.TealiumHelper.TrackEvent(Activity.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.CustomerServicePoint.CustomerServicePointCloseEvent);
                // Example: closing the sheet with an office set logs the close event and opens
                // ServicesNearYouResultActivity for it; with office null, only the close event is
                // logged.
                if (office != null)
                {
                    Intent i = new Intent(Activity, typeof(ServicesNearYouResultActivity));
                    i.PutExtra("officeIntentString", JsonHelper.Serialize(office));

                    TransitionHelper.StartActivity(Activity, i, Library.SelveTor.Portable.Enums.FooterViewType.ServicesNearYouFooter, TransitionAnimationType.None);
                }
            }
            this.Dismiss();
        }

        /// <summary>
        /// Read when the Update address button is tapped and when the sheet is dismissed, not when
        /// the sheet is shown, so it can still be assigned after creation.
        /// </summary>
        public Library.SelveTor.Portable.Models.WebService.OfficeLocation office;
        /// <summary>
        /// True by default so that any dismissal counts as a close; only the Update address handler
        /// sets it to false, and nothing sets it back.
        /// </summary>
        bool dismissPopUp = true;
    }
}
