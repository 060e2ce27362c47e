// Stand-in for MAUI Essentials (Microsoft.Maui.ApplicationModel) on the stand-in device: main thread, app info, browser.
using System;
using System.IO;
using System.Xml.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        public static bool IsMainThread => MainLoop.IsMainThread;

        /// <summary>As in MAUI: runs at once on the main thread, otherwise posts to it.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                MainLoop.Post(action);
            }
        }
    }

    /// <summary>The app's identity from its AndroidManifest.xml (copied beside the app by the build).</summary>
    public static class AppInfo
    {
        private static string versionName;

        public static string PackageName => StandIn.Device.PackageName;

        public static string Name => "SelveTor";

        public static string VersionString => versionName ??= ReadVersionName() ?? "1.0.0";

        public static Version Version => new(VersionString);

        public static string BuildString => "1";

        private static string ReadVersionName()
        {
            var file = Path.Combine(ResourceIds.AppDirectory, "AndroidManifest.xml");
            return File.Exists(file) ? (string)XDocument.Load(file).Root?.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android")) : null;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public static class Browser
    {
        /// <summary>The page opens outside the app: the device shows it as a "[browser] url" line.</summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Screen.AddLine("browser", uri);
            return Task.FromResult(true);
        }

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode) => OpenAsync(uri?.ToString(), launchMode);
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }

        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
