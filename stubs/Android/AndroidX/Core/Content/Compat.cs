// Stand-in for AndroidX Core: ContextCompat and FileProvider (content URIs for the app's own files).
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);

        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id, context.Theme);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id, context.Theme);

        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => Java.Util.Concurrent.MainExecutor.Instance;
    }

    /// <summary>
    /// Any file path goes under /files here, while AndroidX maps it through the provider's
    /// configured paths and throws for a file outside them.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>content://authority/files/&lt;path&gt;; ContentResolver opens it again from the file.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/files" + new System.Uri(file.AbsolutePath).AbsolutePath);
    }
}
