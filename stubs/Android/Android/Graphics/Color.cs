// Stand-in for the Android platform: android.graphics.Color, an ARGB value as .NET for Android binds it.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private int argb;

        public Color(int argb) { this.argb = argb; }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) { argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }

        public byte A
        {
            get => (byte)(argb >> 24);
            set => argb = (argb & 0x00FFFFFF) | value << 24;
        }

        public byte R
        {
            get => (byte)(argb >> 16);
            set => argb = (int)((argb & 0xFF00FFFF) | (uint)value << 16);
        }

        public byte G
        {
            get => (byte)(argb >> 8);
            set => argb = (int)((argb & 0xFFFF00FF) | (uint)value << 8);
        }

        public byte B
        {
            get => (byte)argb;
            set => argb = (int)((argb & 0xFFFFFF00) | value);
        }

        public int ToArgb() => argb;

        public static Color Transparent => new(0);

        public static Color Black => new(unchecked((int)0xFF000000));

        public static Color White => new(unchecked((int)0xFFFFFFFF));

        public static Color Red => new(unchecked((int)0xFFFF0000));

        public static Color Argb(int alpha, int red, int green, int blue) => new(red, green, blue, alpha);

        /// <summary>
        /// Only #RRGGBB and #AARRGGBB are read here, while Android's parseColor also accepts names
        /// such as red or gray.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString) || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
            {
                throw new ArgumentException("Unknown color");
            }
            return new Color((int)(colorString.Length == 7 ? v | 0xFF000000 : v));
        }

        public static implicit operator int(Color c) => c.argb;

        public bool Equals(Color other) => argb == other.argb;

        public override bool Equals(object obj) => obj is Color c && Equals(c);

        public override int GetHashCode() => argb;

        public static bool operator ==(Color a, Color b) => a.argb == b.argb;

        public static bool operator !=(Color a, Color b) => a.argb != b.argb;

        public override string ToString() => $"#{(uint)argb:X8}";
    }
}
