// Stand-in for android.webkit: the clients, settings, requests and responses a WebView works with.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Graphics;
using Android.OS;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }

        string Method { get; }

        IDictionary<string, string> RequestHeaders { get; }

        bool IsForMainFrame { get; }

        bool IsRedirect { get; }

        bool HasGesture { get; }
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, IDictionary<string, string> headers, bool gesture = false, bool redirect = false)
        {
            Url = Android.Net.Uri.Parse(url);
            RequestHeaders = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            HasGesture = gesture;
            IsRedirect = redirect;
        }

        public Android.Net.Uri Url { get; }

        /// <summary>
        /// Method is always GET and IsForMainFrame always true here, whatever was requested; on
        /// Android both report the actual request.
        /// </summary>
        public string Method => "GET";

        public IDictionary<string, string> RequestHeaders { get; }

        public bool IsForMainFrame => true;

        public bool IsRedirect { get; }

        public bool HasGesture { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }

        /// <summary>
        /// This constructor stores any status code and reason phrase unchecked, while Android
        /// throws IllegalArgumentException for a code outside 100 to 599, a code from 300 to 399,
        /// or a null or empty reason phrase.
        /// </summary>
        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
            : this(mimeType, encoding, data)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
        }

        public string MimeType { get; set; }

        public string Encoding { get; set; }

        public Stream Data { get; set; }

        public int StatusCode { get; private set; } = 200;

        public string ReasonPhrase { get; private set; } = "OK";

        public IDictionary<string, string> ResponseHeaders { get; set; }
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Io = -7,
        Timeout = -8,
        RedirectLoop = -9,
        UnsupportedScheme = -10,
        FailedSslHandshake = -11,
        BadUrl = -12,
        File = -13,
        FileNotFound = -14,
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(ClientError errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public ClientError ErrorCode { get; }

        public string Description { get; }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        public bool? Proceeded { get; private set; }

        public virtual void Proceed() => Proceeded = true;

        public virtual void Cancel() => Proceeded = false;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }

        /// <summary>As on Android, the default cancels the load.</summary>
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler?.Cancel();
    }

    public class PermissionRequest : Java.Lang.Object
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
        public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

        private readonly string[] resources;

        public PermissionRequest(Android.Net.Uri origin, params string[] resources)
        {
            Origin = origin;
            this.resources = resources;
        }

        public Android.Net.Uri Origin { get; }

        /// <summary>What the page was granted (null while unanswered, empty when denied).</summary>
        public string[] Granted { get; private set; }

        public virtual string[] GetResources() => resources;

        public virtual void Grant(string[] granted) => Granted = granted ?? new string[0];

        public virtual void Deny() => Granted = new string[0];
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg) => false;

        public virtual void OnPermissionRequest(PermissionRequest request) => request?.Deny();

        public virtual void OnProgressChanged(WebView view, int newProgress) { }

        public virtual void OnReceivedTitle(WebView view, string title) { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }

        /// <summary>
        /// A fixed string here; on Android it starts as the WebView's own default user agent.
        /// </summary>
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14; StandIn) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.0.0 Mobile Safari/537.36";

        public bool SupportsMultipleWindows { get; private set; }

        public void SetSupportMultipleWindows(bool support) => SupportsMultipleWindows = support;
    }
}
