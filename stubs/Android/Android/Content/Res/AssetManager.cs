// Stand-in for the Android platform: android.content.res.AssetManager over the Assets/ folder beside the app.
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager Instance { get; } = new();

        public Stream Open(string fileName) => File.OpenRead(Path.Combine(StandIn.ResourceIds.AssetsDirectory, fileName));

        public string[] List(string path)
        {
            var dir = Path.Combine(StandIn.ResourceIds.AssetsDirectory, path);
            return Directory.Exists(dir) ? System.Array.ConvertAll(Directory.GetFileSystemEntries(dir), Path.GetFileName) : new string[0];
        }
    }
}
