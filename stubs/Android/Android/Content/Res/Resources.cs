// Stand-in for the Android platform: android.content.res.Resources, read from the app's Resources/ folder beside it.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The app's one set of resources (Context.Resources).</summary>
        internal static Resources Instance { get; } = new();

        public DisplayMetrics DisplayMetrics => DisplayMetrics.Default;

        public Configuration Configuration { get; } = new();

        public AssetManager Assets => AssetManager.Instance;

        private static string NameOf(int id, string type)
        {
            var r = StandIn.ResourceIds.Find(id);
            if (r == null || r.Value.Type != type)
            {
                throw new NotFoundException($"Resource ID #0x{id:x}");
            }
            return r.Value.Name;
        }

        public int GetColor(int id) => GetColor(id, null);

        public int GetColor(int id, Theme theme) => StandIn.Values.ParseColor(StandIn.Values.Get("color", NameOf(id, "Color")));

        /// <summary>A colour; as on Android, a drawable whose value is a colour (the blank placeholders) also serves.</summary>
        public ColorStateList GetColorStateList(int id, Theme theme)
        {
            var r = StandIn.ResourceIds.Find(id);
            var drawable = r?.Type == "Drawable" ? StandIn.Values.Get("drawable", r.Value.Name) : null;
            return ColorStateList.ValueOf(new Color(drawable != null ? StandIn.Values.ParseColor(drawable) : GetColor(id, theme)));
        }

        public float GetDimension(int id) => StandIn.Values.ParseDimension(StandIn.Values.Get("dimen", NameOf(id, "Dimension")));

        /// <summary>
        /// Math.Round rounds halves to even (2.5 gives 2) and 0.3 gives 0; Android rounds halves
        /// away from zero and keeps any non-zero size at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public string GetString(int id) => StandIn.Values.Get("string", NameOf(id, "String"));

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>Any drawable is a blank ColorDrawable that remembers its resource id.</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            var r = StandIn.ResourceIds.Find(id);
            if (r == null || (r.Value.Type != "Drawable" && r.Value.Type != "Mipmap" && r.Value.Type != "Color"))
            {
                throw new NotFoundException($"Resource ID #0x{id:x}");
            }
            return new ColorDrawable(r.Value.Type == "Color" ? new Color(GetColor(id)) : Color.Transparent) { ResourceId = id };
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // A null or empty type means Drawable here, and defPackage is ignored; Android then
            // needs the name written as type/name and does use the package.
            string type = defType switch
            {
                "dimen" => "Dimension",
                "anim" => "Animation",
                "attr" => "Attribute",
                null or "" => "Drawable",
                var t => char.ToUpperInvariant(t[0]) + t.Substring(1),
            };
            return StandIn.ResourceIds.IdOf(type, name);
        }

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public int ScreenWidthDp { get; set; } = DisplayMetrics.Default.WidthPixels;

        public float FontScale { get; set; } = 1f;
    }
}
