/*
 * Answers simple connectivity questions and registers a listener for when a network becomes
 * active.
 */
using System;

namespace SelveTor.Droid.HelperGeneral
{
    using Android.Content;
    using Android.Net;
    using SelveTor.Droid.NetworkConnection;

    public static class NetworkHelper
    {
        /// <summary>
        /// Returns true only when the connectivity service exists, the active network has
        /// capabilities, and those include a cellular transport. Otherwise, including when there is
        /// no active network, it returns false.
        /// </summary>
        public static bool IsOnCellularData(Context context)
        {
            if (context.GetSystemService(Context.ConnectivityService) is ConnectivityManager cm)
            {
                var network = cm.GetNetworkCapabilities(cm.ActiveNetwork);
                if (network == null)
                {
                    return false;
                }
                
                return network.HasTransport(TransportType.Cellular);
            }

            return false;
        }

        public static bool IsOnline(Context context)
        {
            return NetworkManager.CheckingNetworkConnection(context);
        }

        /// <summary>
        /// The receiver is started only while none is registered. If one already exists, the
        /// handler passed here is not attached by this call.
        /// </summary>
        public static void AddNetworkListenerForActiveNetwork(EventHandler networkIsNowActiveEventHandler)
        {
            if (NetworkManager.broadcastReceiver == null)
                NetworkManager.StartBroadcastReceiver(networkIsNowActiveEventHandler);
        }
    }
}
