// Stand-in for the Android platform: the device's notification shade (what the app posted, newest last).
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace StandIn
{
    public static class Notifications
    {
        internal static readonly Dictionary<string, NotificationChannel> Channels = new();

        public static List<(int Id, Notification Notification)> Posted { get; } = new();

        public static string TextOf(Notification notification) => notification.Text;

        internal static void Post(int id, Notification notification)
        {
            Posted.RemoveAll(p => p.Id == id);
            Posted.Add((id, notification));
            Screen.AddLine("notification", notification.Text);
        }

        /// <summary>The user taps a notification: its content intent runs and an auto-cancel notification goes.</summary>
        public static bool Tap(int index)
        {
            if (index < 0 || index >= Posted.Count)
            {
                return false;
            }
            var (id, notification) = Posted[index];
            if (notification.AutoCancel)
            {
                Posted.RemoveAll(p => p.Id == id);
            }
            notification.ContentIntent?.Send();
            return true;
        }

        public static void Reset()
        {
            Posted.Clear();
            Channels.Clear();
        }
    }
}
