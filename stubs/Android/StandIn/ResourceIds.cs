// Stand-in for the Android platform: resource ids and names, read from the app's generated
// _Microsoft.Android.Resource.Designer.ResourceConstant (made from aapt's R.txt), and the app's resource folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace StandIn
{
    public static class ResourceIds
    {
        private static Dictionary<int, (string Type, string Name)> byId;
        private static Dictionary<(string, string), int> byName;

        /// <summary>Where the app's copied Resources/ and Assets/ folders are.</summary>
        public static string AppDirectory { get; set; } = AppContext.BaseDirectory;

        public static string ResourcesDirectory => Path.Combine(AppDirectory, "Resources");

        public static string AssetsDirectory => Path.Combine(AppDirectory, "Assets");

        private static void Load()
        {
            if (byId != null)
            {
                return;
            }
            var ids = new Dictionary<int, (string, string)>();
            var names = new Dictionary<(string, string), int>();
            var root = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", false))
                .FirstOrDefault(t => t != null);
            if (root != null)
            {
                foreach (var nested in root.GetNestedTypes())
                {
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int value = (int)f.GetValue(null);
                        names[(nested.Name, f.Name)] = value;
                        if (nested.Name != "Styleable")
                        {
                            ids.TryAdd(value, (nested.Name, f.Name));
                        }
                    }
                }
            }
            byName = names;
            byId = ids;
        }

        /// <summary>Type ("Layout", "Id", "Drawable", "Color", "Dimension", "Style", "Animation", ...) and name of an id.</summary>
        public static (string Type, string Name)? Find(int id)
        {
            Load();
            return byId.TryGetValue(id, out var r) ? r : null;
        }

        public static string NameOf(int id) => Find(id)?.Name;

        /// <summary>The id of a resource by its designer type and name, or 0.</summary>
        public static int IdOf(string type, string name)
        {
            Load();
            return byName.TryGetValue((type, name.Replace('.', '_')), out var id) ? id : 0;
        }

        /// <summary>The file of a file resource (layout, drawable xml, anim) by id, e.g. Resources/layout/x.xml.</summary>
        public static string FileOf(int id)
        {
            var r = Find(id);
            if (r == null)
            {
                return null;
            }
            string folder = r.Value.Type switch
            {
                "Animation" => "anim",
                _ => r.Value.Type.ToLowerInvariant(),
            };
            var dir = new DirectoryInfo(ResourcesDirectory);
            if (!dir.Exists)
            {
                return null;
            }
            return dir.GetDirectories(folder + "*")
                .SelectMany(d => d.GetFiles(r.Value.Name + ".*"))
                .Select(f => f.FullName)
                .FirstOrDefault();
        }
    }
}
