// Stand-in for the app's back end: an ASP.NET Core minimal API on 127.0.0.1, state seeded from data.json.
// The device and the tests start it in-process on a free port; `dotnet run --project stubs/Server` starts it alone.
// It serves https with a self-signed certificate made at start, which only the stand-in device trusts.
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SelveTor.StandInServer
{
    /// <summary>A group of endpoints; every implementation in this assembly is mapped at start.</summary>
    public interface IEndpoints
    {
        void Map(WebApplication app, ServerState state);
    }

    public sealed class StandInServer : IAsyncDisposable
    {
        private readonly WebApplication app;

        public ServerState State { get; }

        public string BaseUrl { get; }

        /// <summary>The certificate the server's https answers with, made at start for 127.0.0.1.</summary>
        public X509Certificate2 Certificate { get; }

        private StandInServer(WebApplication app, ServerState state, string baseUrl, X509Certificate2 certificate)
        {
            this.app = app;
            State = state;
            BaseUrl = baseUrl;
            Certificate = certificate;
        }

        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "data.json");

        /// <summary>
        /// Starts the server; url "https://127.0.0.1:0" takes a free port. With a state file, the server goes on from
        /// the state kept there (else from the data file) and keeps its state there after each request.
        /// </summary>
        public static async Task<StandInServer> StartAsync(string url = "https://127.0.0.1:0", string dataFile = null, string stateFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddYears(1));
            builder.WebHost.UseKestrelHttpsConfiguration().ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = certificate));
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var state = new ServerState(JsonNode.Parse(File.ReadAllText(File.Exists(stateFile) ? stateFile : dataFile ?? DefaultDataFile)).AsObject());
            if (stateFile != null)
            {
                app.Use(async (context, next) =>
                {
                    await next();
                    lock (state.Lock)
                    {
                        File.WriteAllText(stateFile, state.Data.ToJsonString());
                    }
                });
            }
            foreach (var type in typeof(StandInServer).Assembly.GetTypes()
                .Where(t => typeof(IEndpoints).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
                .OrderBy(t => t.FullName))
            {
                ((IEndpoints)Activator.CreateInstance(type)).Map(app, state);
            }
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new StandInServer(app, state, address.TrimEnd('/'), certificate);
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public static async Task Main(string[] args)
        {
            string url = "https://127.0.0.1:5080", data = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls") url = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }
            await using var server = await StartAsync(url, data);
            Console.WriteLine($"stand-in server on {server.BaseUrl}");
            await server.app.WaitForShutdownAsync();
        }
    }

    /// <summary>The server's data: the seed from data.json, changed by the requests it answers.</summary>
    public sealed class ServerState
    {
        public ServerState(JsonObject data)
        {
            Data = data;
        }

        public JsonObject Data { get; }

        /// <summary>Guards every change to <see cref="Data"/>; requests may arrive together.</summary>
        public object Lock { get; } = new();
    }
}
