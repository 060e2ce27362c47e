// Stand-in for the Android platform: android.net.ConnectivityManager. The stand-in device is always online over Wi-Fi.
namespace Android.Net
{
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        private ConnectivityManager() { }

        public Network ActiveNetwork { get; } = new Network();

        /// <summary>
        /// Any network reads as Wi-Fi with only the Internet capability, not its own capabilities
        /// as on Android.
        /// </summary>
        public NetworkCapabilities GetNetworkCapabilities(Network network) =>
            network == null ? null : new NetworkCapabilities(TransportType.Wifi);
    }

    public sealed class Network : Java.Lang.Object
    {
        internal Network() { }
    }

    public sealed class NetworkCapabilities : Java.Lang.Object
    {
        private readonly TransportType transport;

        internal NetworkCapabilities(TransportType transport) { this.transport = transport; }

        public bool HasTransport(TransportType transportType) => transportType == transport;

        public bool HasCapability(NetCapability capability) => capability == NetCapability.Internet;
    }

    public enum NetCapability
    {
        Internet = 12,
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
    }
}
