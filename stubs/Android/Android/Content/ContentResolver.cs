// Stand-in for the Android platform: android.content.ContentResolver (file:// and the app's own FileProvider content://
// URIs from the device's storage), IntentSender and the clipboard.
using System.IO;

namespace Android.Content
{
    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new();

        private ContentResolver() { }

        /// <summary>
        /// This stub ignores the URI's authority and reads only file paths and content URIs whose
        /// path starts with /files/, unlike Android, which asks the content provider named by the
        /// authority.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var u = new System.Uri(uri.ToString());
            string path = u.Scheme switch
            {
                "file" => u.LocalPath,
                "content" when u.AbsolutePath.StartsWith("/files/") => System.Uri.UnescapeDataString(u.AbsolutePath.Substring("/files".Length)),
                _ => null,
            };
            if (path == null || !File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
            return File.OpenRead(path);
        }
    }

    public sealed class IntentSender : Java.Lang.Object
    {
        private IntentSender() { }

        public class SendIntentException : Java.Lang.Exception
        {
            public SendIntentException(string message) : base(message) { }
        }
    }

    public sealed class ClipboardManager : Java.Lang.Object
    {
        private ClipboardManager() { }

        public ClipData PrimaryClip { get; set; }
    }

    public sealed class ClipData : Java.Lang.Object
    {
        private ClipData(string text) { Text = text; }

        internal string Text { get; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(text);
    }
}
