// Stand-in for the Android platform: android.net.Uri (an immutable URI string with its parts).
using System;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri")]
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string text;

        /// <summary>
        /// Null gives an empty Uri here; Android's parse throws on null.
        /// </summary>
        private Uri(string text) { this.text = text ?? string.Empty; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : string.Empty));

        public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        internal string Scheme
        {
            get
            {
                int colon = text.IndexOf(':'), slash = text.IndexOf('/');
                return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            }
        }

        /// <summary>
        /// Opaque URIs yield a path here, where Android gives null.
        /// </summary>
        public string Path => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u.AbsolutePath : text.Split('?', '#')[0];

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri u && u.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }
}
