// Stand-in for the Android platform: notifications and pending intents. A notification posted through the manager
// becomes a line of the screen and stays in StandIn.Notifications, whose content intent the device can tap.
using System;
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        internal Context Context { get; }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        /// <summary>Starts the activity, as a tap on the notification does, from outside the app's task.</summary>
        public void Send()
        {
            StandIn.Activities.BringToFront();
            Intent.AddFlags(ActivityFlags.NewTask);
            (Application.Context ?? Context).StartActivity(Intent);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification() { }

        /// <summary>The words the notification shows (its title and text).</summary>
        internal string Text { get; set; }

        internal PendingIntent ContentIntent { get; set; }

        internal bool AutoCancel { get; set; }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public enum NotificationImportance
    {
        High = 4,
        Max = 5,
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; set; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public void SetShowBadge(bool showBadge) { }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        private NotificationManager() { }

        public void CreateNotificationChannel(NotificationChannel channel) => StandIn.Notifications.Channels[channel.Id] = channel;
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        private ActivityManager() { }

        public Android.Content.PM.ConfigurationInfo DeviceConfigurationInfo { get; } = new();

        /// <summary>The app's process is in the foreground while one of its activities is started.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState) =>
            outState.Importance = StandIn.Activities.Top?.State >= Activity.Stage.Started && StandIn.Activities.Top?.State <= Activity.Stage.Paused && !StandIn.Activities.InBackground
                ? Importance.Foreground
                : Importance.Cached;

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Cached = 400,
    }
}

namespace Android.Content.PM
{
    /// <summary>The device's OpenGL ES version: 3.2.</summary>
    public sealed class ConfigurationInfo : Java.Lang.Object
    {
        public int ReqGlEsVersion => 0x30002;

        public string GlEsVersion => "3.2";
    }
}
