using Android.Graphics;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// One proof of delivery as the proof list shows it: a signature (SVG), a safe-place photo,
    /// or why it could not be fetched.
    /// </summary>
    public class ProofOfDeliveryInfo
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string AdditionalInfo { get; set; }
        public bool IsSharable { get; set; }
        public string ImageSvg { get; set; }
        public byte[] ImageByte { get; set; }
        public Bitmap ImageBitmap { get; set; }
        public ProofOfDeliveryError Error { get; set; }
    }

    public class ProofOfDeliveryError
    {
        public string ErrorMessage { get; set; }

        /// <summary>True while the proof is fetched again on its own.</summary>
        public bool AutoRetry { get; set; }
    }
}
