// Stand-in for ZXing.Net.Mobile's Android camera scanner fragment: while it scans, the stand-in device's
// `scan <text>` (StandIn.Sensors.Scan) is delivered to the app's handler as a ZXing.Result.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace ZXing.Net.Mobile.Platforms.Android
{
    public class ZXingScannerFragment : AndroidX.Fragment.App.Fragment
    {
        private static readonly List<ZXingScannerFragment> Scanning = new();
        private Action<Result> handler;
        private FrameLayout frame;

        /// <summary>The camera resolutions the stand-in's camera offers.</summary>
        public static List<CameraResolution> CameraResolutions { get; } = new()
        {
            new() { Width = 1920, Height = 1080 },
            new() { Width = 2400, Height = 1080 },
            new() { Width = 1280, Height = 720 },
            new() { Width = 640, Height = 480 },
        };

        public bool UseCustomOverlayView { get; set; }

        public View CustomOverlayView { get; set; }

        public MobileBarcodeScanningOptions ScanningOptions { get; set; }

        public bool IsAnalyzing { get; private set; }

        public bool IsScanning => handler != null;

        /// <summary>The resolution the options' selector chose when scanning started.</summary>
        public CameraResolution Resolution { get; private set; }

        public int FocusCount { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            frame = new FrameLayout(inflater?.Context ?? Activity);
            if (UseCustomOverlayView && CustomOverlayView != null)
            {
                (CustomOverlayView.Parent as ViewGroup)?.RemoveView(CustomOverlayView);
                frame.AddView(CustomOverlayView);
            }
            return frame;
        }

        public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options = null)
        {
            handler = scanResultHandler;
            ScanningOptions = options ?? ScanningOptions ?? MobileBarcodeScanningOptions.Default;
            Resolution = ScanningOptions.CameraResolutionSelector?.Invoke(CameraResolutions.ToList()) ?? CameraResolutions[0];
            IsAnalyzing = true;
            Scanning.Remove(this);
            Scanning.Add(this);
        }

        public void StopScanning()
        {
            handler = null;
            IsAnalyzing = false;
            Scanning.Remove(this);
        }

        public void PauseAnalysis() => IsAnalyzing = false;

        public void ResumeAnalysis() => IsAnalyzing = handler != null;

        public void AutoFocus() => FocusCount++;

        public void AutoFocus(int x, int y) => FocusCount++;

        /// <summary>
        /// The camera reads a barcode: the newest scanner still analysing gets it (in the options' first format, else
        /// QR_CODE). False when no scanner is analysing.
        /// </summary>
        public static bool Deliver(string text)
        {
            var scanner = Scanning.LastOrDefault(s => s.IsAnalyzing && s.handler != null);
            if (scanner == null)
            {
                return false;
            }
            var formats = scanner.ScanningOptions?.PossibleFormats;
            var format = formats?.Count > 0 ? formats[0] : BarcodeFormat.QR_CODE;
            scanner.handler(new Result(text, System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty), null, format));
            return true;
        }
    }
}
