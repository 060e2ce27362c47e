/*
 * Barcode-scanning fragment built on ZXing's scanner fragment. It installs a custom overlay
 * layout, scans only while resumed, and forwards each decoded text to the ICameraScannerResult
 * callback set by the host. A static helper picks a camera resolution whose aspect ratio is close
 * to the display's ratio in the current orientation.
 */
using Android.OS;
using Android.Views;
using Microsoft.Maui.Devices;
using Library.CameraScanner.Droid.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using ZXing;
using ZXing.Net.Mobile.Platforms.Android;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using Library.SelveTor.Portable.Enums;
using ZXing.Net.Mobile;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.Fragments
{
    public class CameraScannerZXingFragment : ZXingScannerFragment
    {
        /// <summary>
        /// Set by the host; while it is null, scan results are discarded.
        /// </summary>
        public ICameraScannerResult iCameraScannerResult;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UseCustomOverlayView = true;
            // Inflated with no parent, so it is not attached to any view hierarchy here; it is
            // handed to the base class through CustomOverlayView.
            var customOverlayView = LayoutInflater.FromContext(this.Activity).Inflate(Resource.Layout.overlay_camera_scanner, null);
            CustomOverlayView = customOverlayView;
        }

        /// <summary>
        /// Scanning is tied to the resumed state: it starts here and stops in OnPause, so no
        /// scanning runs while the fragment is paused.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            StartScanning();
        }

        public override void OnPause()
        {
            base.OnPause();
            StopScanning();
        }

        public void StartScanning()
        {
            // Uses the inherited ScanningOptions when they have been set, and the base defaults
            // otherwise.
            if (ScanningOptions is not null)
            {
                base.StartScanning(HandleScanResult, ScanningOptions);
            }
            else
            {
                base.StartScanning(HandleScanResult);
            }
        }

        private void HandleScanResult(ZXing.Result result)
        {
            // A null result passes null text to the callback rather than being skipped.
            iCameraScannerResult?.BarcodeResult(result?.Text);
        }

        void AutofocusAfter(int delayMilliseconds, bool repeat)
        {
            DelayHelper.Delay(delayMilliseconds, () =>
            {
                if (IsAnalyzing)
                {
                    SetFocus();
                }

                if (repeat)
                    AutofocusAfter(delayMilliseconds, repeat);
            });
        }

        void SetFocus()
        {
            var autoFocusY = (int)(DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width) / 2;
            var autoFocusX = (int)(DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height) / 2;

            if (autoFocusX > 0 && autoFocusY > 0)
            {
                AutoFocus(autoFocusX, autoFocusY);
            }
            else
            {
                AutoFocus();
            }
        }

        public static CameraResolution SelectLowestResolutionMatchingDisplayAspectRatio(List<CameraResolution> availableResolutions)
        {
            CameraResolution? result = null;

            const double aspectTolerance = 0.1;
            var displayOrientationHeight = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width;
            var displayOrientationWidth = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height;

            var targetRatio = displayOrientationHeight / displayOrientationWidth;
            var targetRatioHeight = displayOrientationHeight;
            var bestAdd = double.MaxValue;
            // A resolution qualifies when its width-to-height ratio lies within 0.1 of the target
            // ratio. For a portrait 1080x2340 display the target is 2340/1080 ≈ 2.17, so a
            // 2340x1080 resolution (2.17) qualifies and a 1920x1080 one (1.78) does not.
            foreach (var r in availableResolutions.Where(r => Math.Abs(((double)r.Width / r.Height) - targetRatio) < aspectTolerance))
            {
                if (Math.Abs(r.Height - targetRatioHeight) < bestAdd)
                {
                    bestAdd = Math.Abs(r.Height - targetRatioHeight);
                }

                result = r;
            }

            if (result == null)
            {
                result = availableResolutions.OrderBy(s => Math.Abs(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width)).FirstOrDefault();
            }

            return result;
        }
    }
}
