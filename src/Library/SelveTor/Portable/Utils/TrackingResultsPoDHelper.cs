using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace Library.SelveTor.Portable.Utils
{
    public static class TrackingResultsPoDHelper
    {
        /// <summary>
        /// Shares a picture (a proof of delivery card, a QR code) as a PNG file named after the
        /// item, through the device's share sheet.
        /// </summary>
        public static async Task ShareContent(byte[] image, string mailPieceId)
        {
            if (image == null || image.Length == 0)
            {
                return;
            }
            var path = Path.Combine(FileSystem.CacheDirectory, (string.IsNullOrWhiteSpace(mailPieceId) ? "item" : mailPieceId) + ".png");
            await File.WriteAllBytesAsync(path, image);
            await Share.Default.RequestAsync(new ShareFileRequest { Title = mailPieceId, File = new ShareFile(path, "image/png") });
        }
    }
}
