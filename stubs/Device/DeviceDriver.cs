// Stand-in for a phone: starts the app (App.OnCreate, then the launcher activity) on the stand-in platform,
// takes the user's actions as command lines, runs the main loop after each and prints the screen.
// The device program (Program.cs) and the tests both drive the app through this class.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace SelveTor.Device
{
    public sealed class DeviceDriver : IDisposable
    {
        private StandInServer.StandInServer server;

        public string ApiUrl { get; private set; }

        public string DataDirectory { get; private set; }

        public Application App { get; private set; }

        /// <summary>The app's assembly (the device installs it like an APK: it finds the application and launcher in it).</summary>
        public static Assembly AppAssembly => Assembly.Load("SelveTor.Droid");

        /// <summary>The folder the device keeps between runs when none is given.</summary>
        public static string DefaultDataDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "selvetor-device");

        /// <summary>
        /// Starts the app on this thread, which becomes the device's main thread. Without apiUrl the stand-in
        /// server starts in-process on a free port, keeping its state in the data folder, and the device trusts its
        /// certificate; fresh wipes that folder first.
        /// </summary>
        public static DeviceDriver Start(bool fresh = false, string apiUrl = null, string dataDirectory = null)
        {
            var device = new DeviceDriver { DataDirectory = dataDirectory ?? DefaultDataDirectory };
            if (fresh && Directory.Exists(device.DataDirectory))
            {
                Directory.Delete(device.DataDirectory, true);
            }
            if (apiUrl == null)
            {
                Directory.CreateDirectory(device.DataDirectory);
                string stateFile = Path.Combine(device.DataDirectory, "server-state.json");
                device.server = Task.Run(() => StandInServer.StandInServer.StartAsync(stateFile: stateFile)).GetAwaiter().GetResult();
                apiUrl = device.server.BaseUrl;
                Environment.SetEnvironmentVariable("SELVETOR_SERVER_CERTIFICATE", device.server.Certificate.ExportCertificatePem());
            }
            device.ApiUrl = apiUrl;
            Environment.SetEnvironmentVariable("SELVETOR_API_BASE_URL", apiUrl);
            StandIn.Device.Reset();
            StandIn.Device.DataDirectory = device.DataDirectory;
            MainLoop.Attach();
            var appType = AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            device.App = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            device.App.OnCreate();
            MainLoop.RunUntilIdle();
            var launcher = AppAssembly.GetTypes().First(t =>
                t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activities.StartFromOutside(launcher);
            device.Settle();
            return device;
        }

        public void Dispose()
        {
            foreach (var activity in Activities.Stack.ToList())
            {
                activity.Finish();
            }
            MainLoop.RunUntilIdle(2000);
            StandIn.Device.Reset();
            if (server != null)
            {
                Task.Run(() => server.DisposeAsync().AsTask()).Wait();
            }
        }

        /// <summary>Runs one command line (see Program.Usage) and returns the screen after it.</summary>
        public string Do(string line)
        {
            var args = Split(line);
            if (args.Count == 0)
            {
                return Screen();
            }
            string error;
            try
            {
                error = Run(args[0].ToLowerInvariant(), args.Skip(1).ToList());
            }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                error = "the app crashed: " + e;
            }
            Settle();
            return (error == null ? "" : "! " + error + "\n") + Screen();
        }

        /// <summary>
        /// Lets time pass on the device's clock and on the real one: the app's own timers and delays
        /// (System.Timers, Task.Delay) run on the real clock.
        /// </summary>
        private static void Wait(long millis)
        {
            var end = DateTime.UtcNow.AddMilliseconds(millis);
            MainLoop.Wait(millis);
            for (var left = end - DateTime.UtcNow; left > TimeSpan.Zero; left = end - DateTime.UtcNow)
            {
                Thread.Sleep(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
                MainLoop.RunUntilIdle();
            }
        }

        /// <summary>Runs the main loop until nothing is due; a crash on the way is shown as a screen line.</summary>
        private void Settle()
        {
            while (true)
            {
                try
                {
                    MainLoop.RunUntilIdle();
                    return;
                }
                catch (Exception e) when (e is not OutOfMemoryException)
                {
                    StandIn.Screen.AddLine("crash", e.ToString());
                }
            }
        }

        private string Run(string command, List<string> a)
        {
            string Arg(int i) => i < a.Count ? a[i] : null;
            switch (command)
            {
                case "screen":
                    return null;
                case "tap":
                    return Tap(Arg(0), false);
                case "longtap":
                    return Tap(Arg(0), true);
                case "type":
                    return WithView(Arg(0), v => { if (v is TextView t) { Input.Type(t, string.Join(" ", a.Skip(1))); return null; } return "not a text field"; });
                case "action":
                    return WithView(Arg(0), v => v is TextView t && Input.PressAction(t) ? null : "no action");
                case "check":
                    return WithView(Arg(0), v => { if (v is CompoundButton c) { Input.Tap(c); return null; } return "not a checkbox"; });
                case "select":
                    return WithView(Arg(0), v => Input.Select(v, int.Parse(Arg(1) ?? "0")) ? null : "nothing to select");
                case "swipe":
                    return WithView(Arg(0), v => Input.Swipe(v, Arg(1) ?? "left") ? null : "nothing to swipe");
                case "scroll":
                    return WithView(Arg(0), v =>
                    {
                        switch (v)
                        {
                            case AndroidX.RecyclerView.Widget.RecyclerView list:
                                list.SmoothScrollToPosition((list.GetAdapter()?.ItemCount ?? 1) - 1);
                                return null;
                            case AndroidX.Core.Widget.NestedScrollView scroll:
                                scroll.ScrollToNotifying(0, int.MaxValue / 2);
                                return null;
                            default:
                                return "not a scrolling view";
                        }
                    });
                case "back":
                    Activities.Back();
                    return null;
                case "wait":
                    Wait(long.Parse(Arg(0) ?? "1000"));
                    return null;
                case "scan":
                    return Sensors.Scan(string.Join(" ", a)) ? null : "no scanner is open";
                case "push":
                    return Sensors.Push(a.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")) ? null : "no messaging service";
                case "location":
                    Sensors.SetLocation(double.Parse(Arg(0), System.Globalization.CultureInfo.InvariantCulture), double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture));
                    return null;
                case "ar-image":
                    return Sensors.ArImage(Arg(0)) ? null : "no AR view knows that image";
                case "tap-marker":
                    return Sensors.TapMarker(int.Parse(Arg(0) ?? "1")) ? null : "no such marker";
                case "map-move":
                    return Sensors.MoveMap(double.Parse(Arg(0), System.Globalization.CultureInfo.InvariantCulture), double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture),
                        Arg(2) == null ? null : float.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture)) ? null : "no map is shown";
                case "tap-notification":
                    return Notifications.Tap(int.Parse(Arg(0) ?? "1") - 1) ? null : "no such notification";
                case "biometrics":
                    Sensors.Biometrics = Enum.Parse<BiometricAnswer>(Arg(0) ?? "Success", true);
                    return null;
                case "deny":
                    StandIn.Device.DeniedPermissions.Add(Arg(0));
                    return null;
                case "pick":
                    Sensors.MediaPickPath = Arg(0);
                    return null;
                case "link":
                    return WithWebView(w => w.FollowLink(Arg(0)));
                case "post-message":
                    return WithWebView(w => { if (!w.PostMessage(string.Join(" ", a))) throw new InvalidOperationException("the page has no message handler"); });
                case "start":
                    return Start(Arg(0), a.Skip(1));
                default:
                    return "unknown command " + command;
            }
        }

        private string Start(string name, IEnumerable<string> pairs)
        {
            var type = AppAssembly.GetTypes()
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                return "no activity " + name;
            }
            Activities.StartFromOutside(type, pairs.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
            return null;
        }

        private static string WithWebView(Action<Android.Webkit.WebView> act)
        {
            var web = ScreenPrinter.TouchableViews().OfType<Android.Webkit.WebView>().LastOrDefault();
            if (web == null)
            {
                return "no web page is shown";
            }
            try
            {
                act(web);
                return null;
            }
            catch (InvalidOperationException e)
            {
                return e.Message;
            }
        }

        private static string WithView(string target, Func<View, string> act)
        {
            var view = Find(target);
            return view == null ? "nothing like " + target + " on the screen" : act(view);
        }

        private static string Tap(string target, bool longTap)
        {
            if (target == null)
            {
                return "tap what?";
            }
            var layer = ScreenPrinter.TopLayer();
            var button = layer?.Buttons.FirstOrDefault(b => string.Equals(b.Text, target, StringComparison.OrdinalIgnoreCase)).Tap;
            if (button != null && !longTap)
            {
                button();
                return null;
            }
            var view = Find(target);
            if (view != null)
            {
                if (longTap)
                {
                    return Input.LongTap(view) ? null : "nothing happens on a long press";
                }
                Input.Tap(view);
                return null;
            }
            var link = ScreenPrinter.TouchableViews().OfType<TextView>().FirstOrDefault(t => Input.TapLink(t, target));
            return link != null ? null : "nothing like " + target + " on the screen";
        }

        /// <summary>A view a touch can reach by id name (the top layer first; id#n: the n-th with that id as the screen
        /// prints them), or by its shown text.</summary>
        public static View Find(string target)
        {
            if (target == null)
            {
                return null;
            }
            var numbered = System.Text.RegularExpressions.Regex.Match(target, @"^(.+)#(\d+)$");
            if (numbered.Success)
            {
                return ScreenPrinter.TouchableViews().Where(v => ResourceIds.NameOf(v.Id) == numbered.Groups[1].Value)
                    .ElementAtOrDefault(int.Parse(numbered.Groups[2].Value) - 1);
            }
            var shown = ScreenPrinter.TouchableViews().Reverse().ToList();
            return shown.FirstOrDefault(v => ResourceIds.NameOf(v.Id) == target)
                ?? shown.FirstOrDefault(v => v is TextView t && string.Equals(t.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(v => v is TextView t && string.IsNullOrEmpty(t.Text) && string.Equals(t.Hint, target, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(v => string.Equals(v.ContentDescription, target, StringComparison.OrdinalIgnoreCase));
        }

        public string Screen() => ScreenPrinter.Print();

        private static List<string> Split(string line)
        {
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        parts.Add(current.ToString());
                    }
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                parts.Add(current.ToString());
            }
            return parts;
        }
    }
}
