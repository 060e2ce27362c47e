// Stand-in for the Android platform: android.os.ParcelFileDescriptor, an open file handed to a reader (PdfRenderer).
using System.IO;

namespace Android.OS
{
    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        private ParcelFileDescriptor(string path) { Path = path; }

        /// <summary>The file's path on the device.</summary>
        public string Path { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (!File.Exists(file.Path))
            {
                throw new Java.IO.FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
            }
            return new ParcelFileDescriptor(file.Path);
        }
    }

    [System.Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 0x10000000,
    }
}
