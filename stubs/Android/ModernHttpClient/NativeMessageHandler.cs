// Stand-in for ModernHttpClient: an HttpClientHandler that checks the TLS pins of https hosts and makes the
// stand-in device's main loop wait while a request is pending.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using StandIn;

namespace ModernHttpClient
{
    public class Pin
    {
        public string Hostname { get; set; }

        public string[] PublicKeys { get; set; }
    }

    public class TLSConfig
    {
        public List<Pin> Pins { get; set; } = new();
    }

    public class NativeCookieHandler
    {
    }

    public class NativeMessageHandler : HttpClientHandler
    {
        private readonly TLSConfig tlsConfig;

        public NativeMessageHandler() : this(false, new TLSConfig()) { }

        public NativeMessageHandler(bool throwOnCaptiveNetwork, TLSConfig tLSConfig, NativeCookieHandler cookieHandler = null, IWebProxy proxy = null)
        {
            tlsConfig = tLSConfig ?? new TLSConfig();
            if (proxy != null)
            {
                Proxy = proxy;
                UseProxy = true;
            }
            ServerCertificateCustomValidationCallback = CheckCertificate;
        }

        public bool DisableCaching { get; set; }

        /// <summary>The device's validation, then for a pinned host one of its sha256 SPKI pins must match.</summary>
        private bool CheckCertificate(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (!Device.Trusts(certificate, errors))
            {
                return false;
            }
            string host = request.RequestUri?.Host ?? string.Empty;
            var keys = tlsConfig.Pins.Where(p => p.PublicKeys != null && p.PublicKeys.Length > 0 && Matches(p.Hostname, host))
                .SelectMany(p => p.PublicKeys).ToList();
            if (keys.Count == 0)
            {
                return true;
            }
            var certs = new List<X509Certificate2> { certificate };
            if (chain != null)
            {
                certs.AddRange(chain.ChainElements.Select(e => e.Certificate));
            }
            return certs.Any(c => keys.Contains("sha256/" + Convert.ToBase64String(SHA256.HashData(c.PublicKey.ExportSubjectPublicKeyInfo()))));
        }

        private static bool Matches(string pattern, string host)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return false;
            }
            if (pattern.StartsWith("*.", StringComparison.Ordinal))
            {
                string rest = pattern.Substring(1);
                return host.EndsWith(rest, StringComparison.OrdinalIgnoreCase) && host.IndexOf('.') == host.Length - rest.Length;
            }
            return string.Equals(pattern, host, StringComparison.OrdinalIgnoreCase);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DisableCaching)
            {
                request.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true, NoStore = true };
            }
            // The answer is read in full off the main thread and the task is completed THERE: on a thread without a
            // synchronization context the HttpClient's ConfigureAwait(false) continuations run inline, so the app's
            // await is posted to the main loop during TrySetResult. (Completed on the main loop instead, those
            // continuations hop to the thread pool and the loop can stop before the app's await is queued.) The
            // request stops counting as pending only after a short grace, through the main loop, behind what it posted.
            var done = new TaskCompletionSource<HttpResponseMessage>();
            MainLoop.BeginExternal();
            _ = Task.Run(async () =>
            {
                try
                {
                    var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                    if (response.Content != null)
                    {
                        await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                    }
                    done.TrySetResult(response);
                }
                catch (OperationCanceledException e)
                {
                    done.TrySetCanceled(e.CancellationToken);
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
                await Task.Delay(20).ConfigureAwait(false);
                if (MainLoop.Thread != null)
                {
                    MainLoop.Post(MainLoop.EndExternal);
                }
                else
                {
                    MainLoop.EndExternal();
                }
            });
            return done.Task;
        }
    }
}
