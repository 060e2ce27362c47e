// Stand-in for MAUI Essentials' FileSystem: the app's folders in the stand-in device's data folder.
namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string CacheDirectory => StandIn.Device.Folder("cache").Path;
    }
}
