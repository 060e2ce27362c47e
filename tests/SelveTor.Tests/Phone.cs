using System.Reflection;
using System.Runtime.Loader;
using SelveTor.StandInServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelveTor.Tests
{
    /// <summary>
    /// The app on the stand-in device, as a user has it: each phone loads the app and the platform afresh (a
    /// process of its own, as on a phone), against a stand-in server started for it unless one is given.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private static readonly string[] Shared = { "SelveTor.StandInServer", "SelveTor.Tests", "xunit", "Microsoft.", "System." };

        private readonly AssemblyLoadContext process;
        private readonly object driver;
        private readonly Func<string, string> run;
        private readonly bool ownsServer;
        private readonly SynchronizationContext previous = SynchronizationContext.Current;

        public StandInServer.StandInServer Server { get; }

        public string DataDirectory { get; }

        /// <summary>The screen after the last action.</summary>
        public string Screen { get; private set; }

        private Phone(StandInServer.StandInServer server, bool ownsServer, string dataDirectory, bool fresh)
        {
            Server = server;
            this.ownsServer = ownsServer;
            DataDirectory = dataDirectory;
            process = new AppProcess();
            Environment.SetEnvironmentVariable("SELVETOR_SERVER_CERTIFICATE", server.Certificate.ExportCertificatePem());
            var type = process.LoadFromAssemblyName(new AssemblyName("SelveTor.Device")).GetType("SelveTor.Device.DeviceDriver");
            driver = type.GetMethod("Start").Invoke(null, new object[] { fresh, server.BaseUrl, dataDirectory });
            run = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), driver, "Do");
            Screen = run("screen");
        }

        /// <summary>A phone with the app freshly installed (or, with a data folder, as it was left).</summary>
        public static Phone Start(StandInServer.StandInServer server = null, string dataDirectory = null)
        {
            bool owns = server == null;
            server ??= Task.Run(() => StandInServer.StandInServer.StartAsync()).GetAwaiter().GetResult();
            bool fresh = dataDirectory == null;
            dataDirectory ??= Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            return new Phone(server, owns, dataDirectory, fresh);
        }

        /// <summary>The same phone's app started again (its data kept), against the same server.</summary>
        public Phone Restart()
        {
            Close(false);
            return new Phone(Server, ownsServer, DataDirectory, false);
        }

        /// <summary>Does one device command (see the device's help) and returns the screen after it.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = run(command);
            }
            return Screen;
        }

        /// <summary>Signs in as a seeded account from the landing page, through the log-in screen.</summary>
        public string LogIn(string email = "ann@example.com", string password = "Passw0rd!")
        {
            return Do("tap \"Log in\"", "tap Agree", $"type text_input_email_edit {email}", $"type text_input_password_edit {password}",
                "tap activity_login_button_login", "tap \"Maybe later\"");
        }

        public void Dispose() => Close(ownsServer);

        private void Close(bool stopServer)
        {
            ((IDisposable)driver).Dispose();
            SynchronizationContext.SetSynchronizationContext(previous);
            process.Unload();
            if (stopServer)
            {
                Task.Run(() => Server.DisposeAsync().AsTask()).Wait();
            }
        }

        /// <summary>Loads the app, the platform, the device and their libraries afresh; the framework, the tests and the
        /// server are shared.</summary>
        private sealed class AppProcess : AssemblyLoadContext
        {
            public AppProcess() : base("phone", isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) && !Shared.Any(name.Name.StartsWith) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
