/*
 * Declares a callback that receives a barcode result as a string.
 */
namespace Library.CameraScanner.Droid.Interface
{
    public interface ICameraScannerResult
    {
        public void BarcodeResult(string barcode);
    }
}
