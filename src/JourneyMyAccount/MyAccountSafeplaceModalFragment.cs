/*
 * A bottom sheet fragment built like the delivery preferences sheet from the shared more bottom
 * sheet layout. OnCreateView sets and styles the heading asking what a safe place is and the safe
 * place body text and subscribes the close button, OnViewCreated opens the sheet fully and stops
 * dragging, and OnDestroyView unsubscribes the button.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// The terms of using a safe place, as a sheet that opens expanded and closes through its
    /// button.
    /// </summary>
    public class MyAccountSafeplaceModalFragment : BottomSheetDialogFragment
    {
        private TextView button_close;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_more_bottom_sheet, container, false);
            // The main column takes the height DeviceHelper reports for the hosting activity, so
            // the content is one full screen tall.
            view.FindViewById<LinearLayout>(Resource.Id.ll_view_main).LayoutParameters =
                new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));

            button_close = view.FindViewById<TextView>(Resource.Id.button_close);
            // Red medium label text, with ContentDescription naming the button for screen readers.
            FontHelper.SetStyle(view.Context, button_close, StringResource.close, FontSizeType.Label, FontFaceType.Medium, ColorHelper.RedHexD40918);
            button_close.ContentDescription = AccessibilityResource.close;
            button_close.Click += BtnCloseClick;

            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_order), StringResource.what_is_a_safeplace,
                FontSizeType.Heading2, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_body), StringResource.when_a_safeplace_is_saved_we_will_leave_,
                FontSizeType.Label, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (Dialog is BottomSheetDialog dialog)
            {
                // Expanded skips the half-open peek; dragging off keeps swipes from moving the
                // sheet.
                dialog.Behavior.State = BottomSheetBehavior.StateExpanded;
                dialog.Behavior.Draggable = false;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Pairs with the subscription in OnCreateView, so the dropped view's button no longer
            // holds this fragment's handler.
            button_close.Click -= BtnCloseClick;
        }

        /// <summary>
        /// Dismiss closes the sheet and removes the fragment.
        /// </summary>
        private void BtnCloseClick(object sender, EventArgs e) => Dismiss();
    }
}
