// Stand-in for android.webkit.WebView: loads pages over HTTP (from the stand-in server), calls its clients
// as Android does, keeps a history, records the scripts it is given, and lets the device follow a link or post
// a message to the page's JavaScript interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        private static readonly HttpClient Http = new(new HttpClientHandler
        {
            AllowAutoRedirect = false, CookieContainer = new CookieContainer(), ServerCertificateCustomValidationCallback = (_, c, _, e) => Device.Trusts(c, e),
        })
        {
            Timeout = TimeSpan.FromSeconds(30),
        };

        private readonly Dictionary<string, Java.Lang.Object> interfaces = new();
        private readonly List<(string Url, string Html)> history = new();
        private int historyIndex = -1;
        private HitTestResult hitTestResult = new(HitTestResult.UnknownType, null);

        public WebView(Context context) : base(context) { }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public WebSettings Settings { get; } = new();

        public WebViewClient WebViewClient { get; private set; }

        public WebChromeClient WebChromeClient { get; private set; }

        public string Url { get; private set; }

        public string OriginalUrl { get; private set; }

        public string Title { get; private set; }

        /// <summary>The HTML of the page shown (what the server answered, or the data given).</summary>
        public string Html { get; private set; }

        public int Progress { get; private set; }

        /// <summary>JavaScript the app ran in the page (LoadUrl("javascript:...") and EvaluateJavascript), in order.</summary>
        public List<string> Scripts { get; } = new();

        /// <summary>The headers each page load sent, by URL (the last load of each).</summary>
        public Dictionary<string, IDictionary<string, string>> RequestHeaders { get; } = new();

        public int InitialScale { get; private set; }

        public static void EnableSlowWholeDocumentDraw() { }

        /// <summary>
        /// This has no effect in this stub; on Android it lets Chrome DevTools inspect the app's
        /// web pages.
        /// </summary>
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void SetInitialScale(int scaleInPercent) => InitialScale = scaleInPercent;

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;

        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        public HitTestResult GetHitTestResult() => hitTestResult;

        public void LoadUrl(string url) => LoadUrl(url, null);

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            // Such a URL is only recorded and never run, so Html and Title stay as they were,
            // while Android would execute the script in the page.
            if (url != null && url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                Scripts.Add(url.Substring("javascript:".Length));
                return;
            }
            MainLoop.Post(() => Navigate(url, additionalHttpHeaders, true, false));
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // mimeType, encoding and historyUrl are ignored, so the history entry takes baseUrl
            // where Android records historyUrl.
            MainLoop.Post(() => ShowPage(baseUrl ?? "about:blank", data, true));
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Scripts.Add(script);
            if (resultCallback != null)
            {
                // The callback always gets the string null because no script runs, while Android
                // passes the script's result as JSON.
                MainLoop.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
            }
        }

        public bool CanGoBack() => historyIndex > 0;

        public bool CanGoForward() => historyIndex < history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                historyIndex--;
                var (url, html) = history[historyIndex];
                MainLoop.Post(() => ShowPage(url, html, false));
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                historyIndex++;
                var (url, html) = history[historyIndex];
                MainLoop.Post(() => ShowPage(url, html, false));
            }
        }

        public void Reload()
        {
            if (Url != null)
            {
                MainLoop.Post(() => Navigate(Url, null, false, false));
            }
        }

        /// <summary>
        /// This does nothing here: a load already posted or under way still finishes and calls the
        /// clients, unlike Android, which stops it.
        /// </summary>
        public void StopLoading() { }

        public void ClearHistory()
        {
            if (historyIndex >= 0)
            {
                var current = history[historyIndex];
                history.Clear();
                history.Add(current);
                historyIndex = 0;
            }
        }

        public void ClearCache(bool includeDiskFiles) { }

        /// <summary>
        /// The user taps a link in the page, given by its text or its address (relative to the page, as
        /// the browser resolves it): a target="_blank" link asks for a new window where windows are supported,
        /// otherwise the client may take it over, or the page loads.
        /// </summary>
        public void FollowLink(string url)
        {
            var named = Links().FirstOrDefault(l => l.Href != null && l.Text == url);
            var call = Regex.Match(named.Href ?? string.Empty, @"^(\w+)\.(\w+)\('(.*)'\)$");
            if (!named.IsLink && call.Success)
            {
                PostMessage(call.Groups[3].Value, call.Groups[2].Value, call.Groups[1].Value);
                return;
            }
            if (named.Href == null && !url.StartsWith('/') && !Uri.TryCreate(url, UriKind.Absolute, out _))
            {
                throw new InvalidOperationException("nothing like " + url + " on the page");
            }
            url = named.Href ?? url;
            if (Uri.TryCreate(Url, UriKind.Absolute, out var page) && Uri.TryCreate(page, url, out var resolved))
            {
                url = resolved.ToString();
            }
            if (named.Href != null && Settings.SupportsMultipleWindows && Regex.IsMatch(Html, "<a [^>]*href=\"" + Regex.Escape(WebUtility.HtmlEncode(named.Href)) + "\"[^>]* target=\"_blank\""))
            {
                OpenWindow(url);
                return;
            }
            hitTestResult = new HitTestResult(HitTestResult.SrcAnchorType, url);
            if (WebViewClient?.ShouldOverrideUrlLoading(this, new WebResourceRequest(url, null, gesture: true)) == true)
            {
                return;
            }
            Navigate(url, null, true, false);
        }

        /// <summary>
        /// What the page shows, in order: paragraphs (text only), links (text, href), buttons (text, onclick script)
        /// and one-field forms ("form", the address a submit loads, up to the value).
        /// </summary>
        public IEnumerable<(string Text, string Href, bool IsLink)> Links() => Html == null ? Enumerable.Empty<(string, string, bool)>()
            : Regex.Matches(Html, "<(a|button) [^>]*(?:href|onclick)=\"([^\"]*)\"[^>]*>(.*?)</\\1>|<p>([^<]*)</p>|<form [^>]*action=\"([^\"]*)\"[^>]*>\\s*<input [^>]*name=\"([^\"]*)\"",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Select(m => m.Groups[4].Success ? (WebUtility.HtmlDecode(m.Groups[4].Value.Trim()), null, false)
                    : m.Groups[5].Success ? ("form", WebUtility.HtmlDecode(m.Groups[5].Value) + "?" + m.Groups[6].Value + "=", true)
                    : (WebUtility.HtmlDecode(m.Groups[3].Value.Trim()), WebUtility.HtmlDecode(m.Groups[2].Value), m.Groups[1].Value == "a"));

        /// <summary>A link of the page opens a new window (target=_blank, window.open): the chrome client decides.</summary>
        public bool OpenWindow(string url)
        {
            hitTestResult = new HitTestResult(HitTestResult.SrcAnchorType, url);
            // The message carries no WebView.WebViewTransport in its obj as Android's does, so a
            // client cannot hand a new WebView back through it and nothing loads in one.
            return Settings.SupportsMultipleWindows && WebChromeClient != null && WebChromeClient.OnCreateWindow(this, false, true, new Android.OS.Message());
        }

        /// <summary>The page asks for a device resource (e.g. the camera); returns what was granted.</summary>
        public string[] RequestPermission(params string[] resources)
        {
            var request = new PermissionRequest(Android.Net.Uri.Parse(Url ?? "about:blank"), resources);
            WebChromeClient?.OnPermissionRequest(request);
            return request.Granted;
        }

        /// <summary>
        /// The page's script calls `name.method(message)` on an object the app added with AddJavascriptInterface:
        /// the method exported under that name ([Export]) or so named is called (on the main thread in the stand-in).
        /// </summary>
        public bool PostMessage(string message, string method = "postMessage", string interfaceName = null)
        {
            foreach (var (name, target) in interfaces)
            {
                if (interfaceName != null && name != interfaceName)
                {
                    continue;
                }
                // Methods match by exported name or by name ignoring case, with no
                // JavascriptInterface attribute needed, while Android exposes only methods marked
                // with that annotation.
                var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => ExportName(x) == method || string.Equals(x.Name, method, StringComparison.OrdinalIgnoreCase));
                if (m != null)
                {
                    m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { message });
                    return true;
                }
            }
            return false;
        }

        private static string ExportName(MethodInfo method)
        {
            var export = method.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.Name == "ExportAttribute");
            return export?.ConstructorArguments.Count > 0 ? export.ConstructorArguments[0].Value as string : null;
        }

        private void Navigate(string url, IDictionary<string, string> headers, bool addToHistory, bool redirect)
        {
            Url = url;
            if (!redirect)
            {
                OriginalUrl = url;
                // Progress goes from 10 straight to 100 in Show, while Android reports values in
                // between as the page loads.
                Progress = 10;
                WebViewClient?.OnPageStarted(this, url, null);
                WebChromeClient?.OnProgressChanged(this, Progress);
            }
            var request = new WebResourceRequest(url, headers, redirect: redirect);
            RequestHeaders[url ?? string.Empty] = request.RequestHeaders;
            var intercepted = WebViewClient?.ShouldInterceptRequest(this, request);
            if (intercepted != null)
            {
                Finish(url, request, intercepted.StatusCode, ReadAll(intercepted.Data), null, addToHistory);
                return;
            }
            var uri = Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out var u) ? u : null;
            if (uri != null && uri.Scheme == "file" && uri.AbsolutePath.StartsWith("/android_asset/", StringComparison.Ordinal))
            {
                var file = Path.Combine(ResourceIds.AssetsDirectory, Uri.UnescapeDataString(uri.AbsolutePath.Substring("/android_asset/".Length)));
                Finish(url, request, File.Exists(file) ? 200 : 404, File.Exists(file) ? File.ReadAllText(file) : null,
                    File.Exists(file) ? null : new WebResourceError(ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND"), addToHistory);
                return;
            }
            if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                Finish(url, request, 0, null, url == "about:blank" ? null : new WebResourceError(ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME"), addToHistory);
                return;
            }
            var message = new HttpRequestMessage(HttpMethod.Get, uri);
            message.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
            foreach (var h in request.RequestHeaders)
            {
                message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            MainLoop.BeginExternal();
            Task.Run(async () =>
            {
                Action done;
                try
                {
                    using var response = await Http.SendAsync(message).ConfigureAwait(false);
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var location = response.Headers.Location;
                    int status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && location != null)
                    {
                        string next = new Uri(uri, location).ToString();
                        done = () => Redirect(next, headers, addToHistory);
                    }
                    else
                    {
                        done = () => Finish(url, request, status, body, null, addToHistory);
                    }
                }
                catch (Exception e)
                {
                    var error = e is TaskCanceledException ? new WebResourceError(ClientError.Timeout, "net::ERR_TIMED_OUT")
                        : e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                            ? new WebResourceError(ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED")
                            : new WebResourceError(ClientError.Connect, "net::ERR_CONNECTION_REFUSED");
                    done = () => Finish(url, request, 0, null, error, addToHistory);
                }
                MainLoop.Post(done);
                MainLoop.EndExternal();
            });
        }

        private void Redirect(string next, IDictionary<string, string> headers, bool addToHistory)
        {
            if (WebViewClient?.ShouldOverrideUrlLoading(this, new WebResourceRequest(next, null, redirect: true)) == true)
            {
                return;
            }
            Navigate(next, headers, addToHistory, true);
        }

        private void Finish(string url, IWebResourceRequest request, int status, string body, WebResourceError error, bool addToHistory)
        {
            if (error != null)
            {
                WebViewClient?.OnReceivedError(this, request, error);
            }
            else if (status >= 400)
            {
                var response = new WebResourceResponse("text/html", "utf-8", status, ((HttpStatusCode)status).ToString(), new Dictionary<string, string>(),
                    new MemoryStream(Encoding.UTF8.GetBytes(body ?? string.Empty)));
                WebViewClient?.OnReceivedHttpError(this, request, response);
            }
            Show(url, body, addToHistory);
            WebViewClient?.OnPageFinished(this, url);
        }

        /// <summary>A page shown as given, with no request: data the app passes, or a page of the history going back or forward.</summary>
        private void ShowPage(string url, string html, bool addToHistory)
        {
            Url = OriginalUrl = url;
            WebViewClient?.OnPageStarted(this, url, null);
            Show(url, html, addToHistory);
            WebViewClient?.OnPageFinished(this, url);
        }

        private void Show(string url, string html, bool addToHistory)
        {
            Html = html;
            var title = html == null ? null : Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = title != null && title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : url;
            if (addToHistory)
            {
                history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                history.Add((url, html));
                historyIndex = history.Count - 1;
            }
            Progress = 100;
            WebChromeClient?.OnReceivedTitle(this, Title);
            WebChromeClient?.OnProgressChanged(this, Progress);
        }

        private static string ReadAll(Stream data)
        {
            if (data == null)
            {
                return null;
            }
            using var reader = new StreamReader(data);
            return reader.ReadToEnd();
        }

        public class HitTestResult : Java.Lang.Object
        {
            public const int UnknownType = 0;
            public const int SrcAnchorType = 7;

            internal HitTestResult(int type, string extra)
            {
                Type = type;
                Extra = extra;
            }

            public int Type { get; }

            public string Extra { get; }
        }
    }
}
