// Stand-in for the CYFMonitor bot-detection SDK (Akamai): it only records what the app tells it.
using System.Collections.Generic;
using Android.App;

namespace Akamai
{
    public static class CYFMonitor
    {
        /// <summary>What the app called, in order (for the device and tests to read).</summary>
        public static List<string> Calls { get; } = new();

        public static string SensorData => "stand-in-sensor-data";

        public static void InitializeSDK(Application application, string baseUrl) => Calls.Add("InitializeSDK " + baseUrl);

        public static void SetLogLevel(int logLevel) => Calls.Add("SetLogLevel " + logLevel);
    }
}
