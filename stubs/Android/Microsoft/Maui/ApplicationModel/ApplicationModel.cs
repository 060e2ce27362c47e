// Stand-in for MAUI Essentials (Microsoft.Maui.ApplicationModel) on the stand-in device: main thread, app info, browser.
using System;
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

    public static class AppInfo
    {
        public static string PackageName => "com.selvetor.droid";

        public static string Name => "SelveTor";

        public static string VersionString => "16.6.0";

        public static Version Version => new(VersionString);

        public static string BuildString => "1";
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
