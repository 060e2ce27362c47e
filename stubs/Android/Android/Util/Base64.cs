// Stand-in for the Android platform: android.util.Base64.
using System;

namespace Android.Util
{
    public static class Base64
    {
        /// <summary>Decodes standard or URL-safe Base64, with or without padding and line breaks.</summary>
        public static byte[] Decode(string str, Base64Flags flags)
        {
            var s = str.Replace("\n", string.Empty).Replace("\r", string.Empty).Trim().Replace('-', '+').Replace('_', '/');
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            try
            {
                return Convert.FromBase64String(s);
            }
            catch (FormatException e)
            {
                throw new Java.Lang.IllegalArgumentException("bad base-64", e);
            }
        }
    }

    [Flags]
    public enum Base64Flags
    {
        Default = 0,
    }
}
