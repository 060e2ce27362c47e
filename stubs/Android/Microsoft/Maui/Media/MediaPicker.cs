// Stand-in for MAUI Essentials' MediaPicker: the camera "takes" the file the device gives (Sensors.MediaPickPath).
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using StandIn;

namespace Microsoft.Maui.Media
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public interface IMediaPicker
    {
        bool IsCaptureSupported { get; }

        Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
    }

    public static class MediaPicker
    {
        public static IMediaPicker Default { get; } = new Picker();

        private sealed class Picker : IMediaPicker
        {
            public bool IsCaptureSupported => true;

            /// <summary>No file set on the device means the user backed out of the camera: null.</summary>
            public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
            {
                string path = Sensors.MediaPickPath;
                return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
            }
        }
    }
}
