// Stand-in for AndroidX Core: ActivityCompat, NotificationCompat and NotificationManagerCompat.
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Fragment.App;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);

        /// <summary>True once the user has refused a permission the app asked for.</summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) =>
            StandIn.Activities.Asked.Contains(permission) && StandIn.Device.PermissionFor(permission) == Permission.Denied;
    }

    public static class NotificationCompat
    {
        public const int VisibilityPublic = 1;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new();

            /// <summary>
            /// The context and channelId are ignored here, while AndroidX keeps the channel id on
            /// the notification.
            /// </summary>
            public Builder(Context context, string channelId) { }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            /// <summary>
            /// The icon, defaults, visibility and color setters only return the builder here, while
            /// AndroidX stores each value.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetDefaults(int defaults) => this;

            public Builder SetVisibility(int visibility) => this;

            public Builder SetColor(int argb) => this;

            /// <summary>The notification shows the texts of its custom view.</summary>
            public Builder SetCustomContentView(Android.Widget.RemoteViews contentView)
            {
                notification.Text = string.Join(" - ", contentView.Texts);
                return this;
            }

            public Builder SetCustomBigContentView(Android.Widget.RemoteViews contentView) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// Each Build returns the same Notification object here, while AndroidX builds a new
            /// one on every call.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private static readonly NotificationManagerCompat Instance = new();

        private NotificationManagerCompat() { }

        public static NotificationManagerCompat From(Context context) => Instance;

        /// <summary>From Android 13 notifications need POST_NOTIFICATIONS, which the device may deny.</summary>
        public bool AreNotificationsEnabled() =>
            StandIn.Device.SdkInt < 33 || StandIn.Device.PermissionFor(Android.Manifest.Permission.PostNotifications) == Permission.Granted;

        public void Notify(int id, Notification notification)
        {
            if (AreNotificationsEnabled())
            {
                StandIn.Notifications.Post(id, notification);
            }
        }
    }
}
