using Android.Graphics;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// The proof of delivery the user chose to save or share, with the item's details for the
    /// printable card.
    /// </summary>
    public class DownloadInfo
    {
        public string MailPieceId { get; set; }
        public string ProductName { get; set; }
        public bool IsSignature { get; set; }
        public string RecipientName { get; set; }
        public string SignatureDateTime { get; set; }
        public string ImageSvg { get; set; }
        public byte[] ImageByte { get; set; }
        public Bitmap ImageBitmap { get; set; }
    }
}
