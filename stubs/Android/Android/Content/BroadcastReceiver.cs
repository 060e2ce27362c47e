// Stand-in for the Android platform: broadcast receivers and intent filters. A receiver registered for a sticky
// broadcast (connectivity) gets the current one at once, on the main loop, as on a phone.
using System.Collections.Generic;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }

        internal string Action { get; }
    }

    internal static class Broadcasts
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Registered = new();

        /// <summary>The sticky broadcasts the stand-in device always has.</summary>
        private static readonly HashSet<string> Sticky = new() { Android.Net.ConnectivityManager.ConnectivityAction };

        public static Intent Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            Registered.Add((receiver, filter, context));
            if (!Sticky.Contains(filter.Action))
            {
                return null;
            }
            var sticky = new Intent(filter.Action);
            StandIn.MainLoop.Post(() =>
            {
                if (Registered.Exists(r => r.Receiver == receiver))
                {
                    receiver.OnReceive(context, sticky);
                }
            });
            return sticky;
        }
    }
}
