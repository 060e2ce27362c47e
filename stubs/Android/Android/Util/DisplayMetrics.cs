// Stand-in for the Android platform: android.util DisplayMetrics and TypedValue (a 1080x1920 screen at density 1).
namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal static DisplayMetrics Default { get; } = new();

        public float Density { get; set; } = 1f;

        public float ScaledDensity { get; set; } = 1f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;
    }

    public class TypedValue : Java.Lang.Object
    {
        /// <summary>
        /// Pt, In and Mm are returned unchanged here; Android scales them by the screen's xdpi.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }
}
