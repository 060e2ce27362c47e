/*
 * Shows a popup anchored to the tracking number input with two choices: scan a barcode, or read
 * the tracking number. Show builds a new PopupWindow only when none is showing, and catches any
 * failure and reports it to Sentry instead of throwing. Each choice dismisses the popup before
 * running its callback. Dismiss always clears customWindow, so the next Show builds a fresh
 * window.
 */
using Android.Views;
using Library.SelveTor.Shared.Helper;
using System;
using Android.Widget;
using Android.Graphics.Drawables;
using SelveTor.Droid.General;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    public class TrackAnItemCameraOptionsDialog
    {
        Android.App.Activity activity;

        PopupWindow customWindow;
        LinearLayout ll_root;

        public TrackAnItemCameraOptionsDialog(Android.App.Activity activity)
        {
            this.activity = activity;
        }

        internal void Show(OutlineEditField trackingNumberInput, Action barCodeAction = null, Action ocrAction = null)
        {
            try
            {
                if (activity != null && !activity.IsFinishing)
                {
                    // A window that is already showing is left as it is, so repeated taps never
                    // stack popups.
                    if (customWindow == null || !customWindow.IsShowing)
                    {
                        // The width is the input's width divided by 1.37, so a 548 px input gives
                        // a 400 px popup. If the input is null, the nullable cast throws, and the
                        // catch below handles it.
                        customWindow = new PopupWindow(ConstructView(barCodeAction, ocrAction), WindowManagerLayoutParams.WrapContent,
         WindowManagerLayoutParams.WrapContent)
                        {
                            Width = (int)(trackingNumberInput?.Input?.Width / 1.37)
                        };
                        // With both flags set, a tap outside the popup closes it.
                        customWindow.OutsideTouchable = true;
                        customWindow.Focusable = true;
                        activity.RunOnUiThread(() =>
                        {
                            // Drops down from the input, aligned to the right and shifted 12 px
                            // horizontally.
                            customWindow.ShowAsDropDown(trackingNumberInput?.Input, 12, 0, GravityFlags.Right);
                        });
                    }
                }
            }
            catch (Exception)
            {
                Library.SelveTor.Portable.Utils.SentryAnalyticsHelper.TrackEvent(typeof(TrackAnItemCameraOptionsDialog), "dialog failed to initialise",null,true);
            }
        }

        /// <summary>
        /// Returns null if there is no activity or inflater. The option and root listeners are
        /// attached only when the view is inflated.
        /// </summary>
        private View ConstructView(Action barcodeAction, Action ocrAction)
        {
            var customView = activity?.LayoutInflater?.Inflate(Resource.Layout.layout_track_an_item_camera_options, null, false);
            if (customView != null)
            {
                ll_root = customView.FindViewById<LinearLayout>(Resource.Id.linear_root);
                var llBarcode = customView.FindViewById<LinearLayout>(Resource.Id.ll_barcode);
                var llOcr = customView.FindViewById<LinearLayout>(Resource.Id.ll_ocr_reader);
                // Dismissing before the callback means the popup is already gone when a scanner
                // screen opens.
                llBarcode.Click += (object sender, EventArgs e) =>
                 {
                     Dismiss();
                     barcodeAction?.Invoke();
                 };
                llOcr.Click += (object sender, EventArgs e) =>
                {
                    Dismiss();
                    ocrAction?.Invoke();
                };
                var txtScanBarcode = customView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_scan_barcode);
                FontHelper.SetStyle(customView.Context, txtScanBarcode, StringResource.scan_barcode, Library.SelveTor.Portable.Enums.FontSizeType.Small, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                var txtReadTrackingNumber = customView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txt_scan_ocr);
                FontHelper.SetStyle(customView.Context, txtReadTrackingNumber, StringResource.read_tracking_number, Library.SelveTor.Portable.Enums.FontSizeType.Small, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                // Tapping the popup's background only hides the keyboard and does not close the
                // popup.
                ll_root.Click += (object sender, EventArgs e) =>
                {
                    KeyboardHelper.DismissKeyboard(activity);
                };

                ll_root.SetBackgroundResource(Resource.Drawable.bg_camera_options);
            }

            return customView;
        }

        /// <summary>
        /// customWindow is cleared even when the activity is finishing, where the window itself is
        /// not dismissed.
        /// </summary>
        public void Dismiss()
        {
            if (activity != null && !activity.IsFinishing)
            {
                if (customWindow != null && customWindow.IsShowing)
                {
                    customWindow.Dismiss();
                }
            }
            customWindow = null;
        }
}
}
