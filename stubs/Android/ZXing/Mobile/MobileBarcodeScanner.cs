// Stand-in for ZXing.Net.Mobile's ZXing.Mobile namespace, which the app imports; scanning goes through
// ZXing.Net.Mobile.Platforms.Android.ZXingScannerFragment.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
    }
}
