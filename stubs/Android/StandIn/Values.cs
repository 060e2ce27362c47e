// Stand-in for the Android platform: the app's resource values (Resources/values*/*.xml beside the app), read once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace StandIn
{
    internal static class Values
    {
        private static Dictionary<(string Type, string Name), string> values;
        private static Dictionary<(string Attr, string Name), int> attrValues;

        private static void Load()
        {
            if (values != null)
            {
                return;
            }
            var v = new Dictionary<(string, string), string>();
            var a = new Dictionary<(string, string), int>();
            // Only the unqualified values folder is read, so folders such as values-night,
            // values-v21 or language folders are never chosen, where Android picks the folder that
            // matches the device configuration.
            var dir = new DirectoryInfo(Path.Combine(ResourceIds.ResourcesDirectory, "values"));
            foreach (var file in dir.Exists ? dir.GetFiles("*.xml") : Array.Empty<FileInfo>())
            {
                XElement root;
                try
                {
                    root = XDocument.Load(file.FullName).Root;
                }
                catch (System.Xml.XmlException)
                {
                    continue;
                }
                foreach (var e in root.Elements())
                {
                    string name = (string)e.Attribute("name");
                    if (name == null)
                    {
                        continue;
                    }
                    string type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                    if (type == "attr")
                    {
                        foreach (var en in e.Elements())
                        {
                            a[(name, (string)en.Attribute("name"))] = ParseInt((string)en.Attribute("value"));
                        }
                    }
                    else if (type == "declare-styleable")
                    {
                        foreach (var at in e.Elements("attr"))
                        {
                            foreach (var en in at.Elements())
                            {
                                a[((string)at.Attribute("name"), (string)en.Attribute("name"))] = ParseInt((string)en.Attribute("value"));
                            }
                        }
                    }
                    else if (type != null)
                    {
                        // Text is kept as written apart from trimming, so quotes and escapes such
                        // as \' or \n in string resources stay as they are and nested markup is
                        // flattened to its text, where Android's resource compiler unescapes them.
                        v[(type, name.Replace('.', '_'))] = e.Value.Trim();
                    }
                }
            }
            attrValues = a;
            values = v;
        }

        private static int ParseInt(string s)
        {
            if (s == null)
            {
                return 0;
            }
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(s.Substring(2), NumberStyles.HexNumber)
                : int.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The raw value of a resource ("color", "dimen", "string", "integer", "bool"), references followed.</summary>
        public static string Get(string type, string name)
        {
            Load();
            for (int i = 0; i < 10 && values.TryGetValue((type, name), out var s); i++)
            {
                if (!s.StartsWith("@"))
                {
                    return s;
                }
                var r = Ref(s);
                if (r == null)
                {
                    return s;
                }
                (type, name) = r.Value;
            }
            return null;
        }

        /// <summary>"@color/x", "@+id/x", "@android:id/x" as (type, name); null for other values.</summary>
        public static (string Type, string Name)? Ref(string s)
        {
            if (s == null || !s.StartsWith("@") || !s.Contains('/'))
            {
                return null;
            }
            int slash = s.IndexOf('/');
            string type = s.Substring(1, slash - 1).TrimStart('+');
            if (type.Contains(':'))
            {
                type = type.Substring(type.IndexOf(':') + 1);
            }
            return (type, s.Substring(slash + 1).Replace('.', '_'));
        }

        /// <summary>A resource reference's id as the app's designer names it, or 0.</summary>
        public static int RefId(string s)
        {
            var r = Ref(s);
            if (r == null)
            {
                return 0;
            }
            if (s.StartsWith("@android:"))
            {
                return r.Value.Type == "id" && r.Value.Name == "content" ? Android.Resource.Id.Content : 0;
            }
            string designerType = r.Value.Type switch
            {
                "dimen" => "Dimension",
                "anim" => "Animation",
                "attr" => "Attribute",
                var t => char.ToUpperInvariant(t[0]) + t.Substring(1),
            };
            return ResourceIds.IdOf(designerType, r.Value.Name);
        }

        /// <summary>Resolves a reference to a value resource (@string, @color, @dimen ...) to its text.</summary>
        public static string Resolve(string s)
        {
            var r = Ref(s);
            return r == null || r.Value.Type is "drawable" or "mipmap" or "layout" or "id" or "style" ? s : Get(r.Value.Type, r.Value.Name) ?? s;
        }

        public static int EnumValue(string attr, string name)
        {
            Load();
            int result = 0;
            foreach (var part in name.Split('|'))
            {
                if (attrValues.TryGetValue((attr, part.Trim()), out var x))
                {
                    result |= x;
                }
            }
            return result;
        }

        public static bool HasEnum(string attr, string name)
        {
            Load();
            return attrValues.ContainsKey((attr, name.Split('|')[0].Trim()));
        }

        public static int ParseColor(string s)
        {
            s = Resolve(s);
            if (s == null || !s.StartsWith("#"))
            {
                return 0;
            }
            string hex = s.Substring(1);
            if (hex.Length <= 4)
            {
                hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber);
            return (int)(hex.Length == 6 ? value | 0xFF000000 : value);
        }

        /// <summary>A dimension ("16dp", "12sp", "3px") in pixels at density 1.</summary>
        public static float ParseDimension(string s)
        {
            s = Resolve(s);
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            int end = s.Length;
            while (end > 0 && char.IsLetter(s[end - 1]))
            {
                end--;
            }
            float.TryParse(s.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out var f);
            // Every unit, px and sp included, is multiplied by the same density here, where
            // Android leaves px unscaled, scales sp by the font scale and converts in, mm and pt
            // by the screen's dpi.
            return f * (float)Android.Util.DisplayMetrics.Default.Density;
        }
    }
}
