// Stand-in for ZXing.Net.Mobile's scanning options (the app's camera scanner).
using System.Collections.Generic;

namespace ZXing.Net.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; } = new();

        public bool DisableAutofocus { get; set; }

        public bool? TryHarder { get; set; }

        public static MobileBarcodeScanningOptions Default => new();
    }
}
