/*
 * Base bottom-sheet dialog fragment that opens its sheet fully expanded and as tall as the device
 * height, rather than at a partial peek height. OnCreateDialog registers the fragment as the
 * dialog's show listener, and OnShow then reconfigures the sheet once the dialog is displayed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Google.Android.Material.BottomSheet;
using Java.Lang;
using SelveTor.Droid.HelperGeneral;
using Object = Java.Lang.Object;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    public class ServicesNearYouFilterBottomSheet : BottomSheetDialogFragment, IDialogInterfaceOnShowListener
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            if (dialog is BottomSheetDialog bottomSheetDialog) bottomSheetDialog.SetOnShowListener(this);

            return dialog;
        }

        void IDialogInterfaceOnShowListener.OnShow(IDialogInterface dialog)
        {
            if (dialog is BottomSheetDialog bottomSheetDialog)
            {
                var view = bottomSheetDialog.FindViewById<Android.Views.View>(Resource.Id.design_bottom_sheet);
                var bottomSheetBehavior = BottomSheetBehavior.From((Object)view);
                bottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                // Skipping the collapsed state makes a downward drag go straight to hidden, which
                // Hideable permits.
                bottomSheetBehavior.SkipCollapsed = true;
                bottomSheetBehavior.Hideable = true;
                var layoutParameters = view.LayoutParameters;
                // The sheet's container height is set to DeviceHelper.GetHeight for the host
                // activity.
                layoutParameters.Height = DeviceHelper.GetHeight(Activity);
                view.LayoutParameters = layoutParameters;
            }
        }
    }
}
