/*
 * Answers whether the device currently has a connection with internet capability. It can also
 * register one app-wide receiver for connectivity broadcasts, which calls a handler whenever such
 * a connection exists at the moment a broadcast arrives. The receiver reuses the same check, so
 * both paths agree on what counts as connected.
 */
using System;
using Android.Content;
using Android.Net;

namespace SelveTor.Droid.NetworkConnection
{
    /// <summary>
    /// Checks the device's connection and tells one listener when a network becomes active.
    /// </summary>
    public static class NetworkManager
    {
        /// <summary>
        /// Holds the receiver last registered by StartBroadcastReceiver; it is null until that
        /// method runs.
        /// </summary>
        public static BroadcastReceiver broadcastReceiver;

        public static bool CheckingNetworkConnection(Context context)
        {
            // A null context, or a service that is not a ConnectivityManager, falls through to
            // false.
            if (context?.GetSystemService(Context.ConnectivityService) is ConnectivityManager cm)
            {
                var capabilities = cm.GetNetworkCapabilities(cm.ActiveNetwork);
                // Null capabilities count as offline; otherwise only the Internet capability is
                // tested.
                return capabilities != null && capabilities.HasCapability(NetCapability.Internet);
            }

            return false;
        }

        /// <summary>
        /// The handler runs each time connectivity changes and a network is active.
        /// </summary>
        public static void StartBroadcastReceiver(EventHandler networkIsNowActiveEventHandler)
        {
            broadcastReceiver = new NetworkStateReceiver(networkIsNowActiveEventHandler);
            Android.App.Application.Context.RegisterReceiver(broadcastReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        private class NetworkStateReceiver : BroadcastReceiver
        {
            private readonly EventHandler networkIsNowActive;

            public NetworkStateReceiver(EventHandler networkIsNowActive)
            {
                this.networkIsNowActive = networkIsNowActive;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                if (CheckingNetworkConnection(context))
                    networkIsNowActive?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
