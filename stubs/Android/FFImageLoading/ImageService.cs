// Stand-in for FFImageLoading: loading a URL into an ImageView records the URL on the view (no download).
using System.Runtime.CompilerServices;
using Android.Widget;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly ConditionalWeakTable<ImageView, string> Urls = new();

        public static ImageService Instance { get; } = new();

        public TaskParameter LoadUrl(string url) => new(url);

        /// <summary>The URL last loaded into the view, or null.</summary>
        public static string UrlOf(ImageView view) => Urls.TryGetValue(view, out var u) ? u : null;

        internal static void Record(ImageView view, string url) => Urls.AddOrUpdate(view, url);
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        internal TaskParameter(string url) { Url = url; }

        public string Url { get; }

        /// <summary>
        /// This only records the URL against the view and leaves the view's image unchanged;
        /// FFImageLoading downloads the image and displays it.
        /// </summary>
        public void Into(ImageView imageView) => ImageService.Record(imageView, Url);
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : ImageView
    {
        public ImageViewAsync(Android.Content.Context context) : base(context) { }

        public ImageViewAsync(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace FFImageLoading.Extensions
{
    public static class ImageExtensions
    {
        public static string LoadedUrl(this ImageView view) => ImageService.UrlOf(view);
    }
}
