// Stand-in for MAUI Essentials' Share: the system share sheet shows as a "[share]" line on the stand-in device.
using System.IO;
using System.Threading.Tasks;
using StandIn;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        /// <summary>
        /// Stays null when none is given, while MAUI works one out from the file's extension.
        /// </summary>
        public string ContentType { get; }

        public string FileName => Path.GetFileName(FullPath);
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public interface IShare
    {
        Task RequestAsync(ShareFileRequest request);
    }

    public static class Share
    {
        public static IShare Default { get; } = new ShareSheet();

        private sealed class ShareSheet : IShare
        {
            public Task RequestAsync(ShareFileRequest request)
            {
                Screen.AddLine("share", $"{request?.Title}: {request?.File?.FileName} ({request?.File?.ContentType})");
                return Task.CompletedTask;
            }
        }
    }
}
