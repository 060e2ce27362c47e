// Stand-in for the Android platform: android.net.http.SslError, what a WebViewClient is told about a bad certificate.
namespace Android.Net.Http
{
    public sealed class SslError : Java.Lang.Object
    {
        public SslError(string url) { Url = url; }

        public string Url { get; }
    }
}
