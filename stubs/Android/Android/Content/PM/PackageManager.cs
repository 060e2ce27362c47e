// Stand-in for the Android platform: android.content.pm (the package manager, permission results, manifest enums).
namespace Android.Content.PM
{
    public sealed class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        internal static readonly PackageManager Instance = new();

        private PackageManager() { }

        /// <summary>The stand-in phone has every hardware feature (a camera that reads what the device scans).</summary>
        public bool HasSystemFeature(string name) => true;
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}
