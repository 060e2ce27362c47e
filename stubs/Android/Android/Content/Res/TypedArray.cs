// Stand-in for the Android platform: android.content.res.TypedArray over an inflated element's attributes.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        private readonly string[] values;
        private readonly string[] attrNames;

        internal TypedArray(string[] values, string[] attrNames)
        {
            this.values = values;
            this.attrNames = attrNames;
        }

        /// <summary>What Context.ObtainStyledAttributes(attrs, styleable) returns.</summary>
        internal static TypedArray Obtain(IAttributeSet attrs, int[] styleable)
        {
            var names = StandIn.Inflation.StyleableAttributeNames(styleable);
            var values = new string[styleable.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = names[i] == null || attrs == null ? null : attrs.GetAttributeValue(null, names[i]);
            }
            return new TypedArray(values, names);
        }

        public int Length => values.Length;

        public bool HasValue(int index) => index >= 0 && index < values.Length && values[index] != null;

        private string Value(int index) => HasValue(index) ? StandIn.Values.Resolve(values[index]) : null;

        public string GetString(int index) => Value(index);

        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Value(index), out var b) ? b : defValue;

        public float GetFloat(int index, float defValue)
            => float.TryParse(Value(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defValue;

        public int GetInt(int index, int defValue)
        {
            string v = Value(index);
            if (v == null)
            {
                return defValue;
            }
            if (int.TryParse(v, out var i))
            {
                return i;
            }
            return StandIn.Values.HasEnum(attrNames[index], v) ? StandIn.Values.EnumValue(attrNames[index], v) : defValue;
        }

        public int GetColor(int index, int defValue) => HasValue(index) ? StandIn.Values.ParseColor(values[index]) : defValue;

        public float GetDimension(int index, float defValue) => HasValue(index) ? StandIn.Values.ParseDimension(values[index]) : defValue;

        /// <summary>
        /// Rounds halves to even here, unlike Android, which rounds them away from zero and keeps
        /// non-zero sizes at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)System.Math.Round(GetDimension(index, 0)) : defValue;

        public int GetResourceId(int index, int defValue) => HasValue(index) && StandIn.Values.RefId(values[index]) is var id and not 0 ? id : defValue;

        public Drawable GetDrawable(int index) => GetResourceId(index, 0) is var id and not 0 ? Resources.Instance.GetDrawable(id) : null;

        /// <summary>
        /// Does nothing here; Android returns the array to a pool, and recycling it twice throws.
        /// </summary>
        public void Recycle() { }
    }
}
