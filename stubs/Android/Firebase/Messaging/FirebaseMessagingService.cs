// Stand-in for Firebase Cloud Messaging: the device's `push key=value ...` starts the app's messaging service,
// which gets OnMessageReceived with the pairs as the message's data.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
        }

        public IDictionary<string, string> Data { get; }

        public string MessageId { get; } = Guid.NewGuid().ToString("N");
    }

    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new();

        /// <summary>This device's registration token (one per run of the stand-in device).</summary>
        public static string Token { get; set; } = "standin-fcm-" + Guid.NewGuid().ToString("N");

        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.StandInTask.FromResult(new Java.Lang.String(Token));
    }

    public class FirebaseMessagingService : Service
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        private static readonly Queue<RemoteMessage> Pending = new();

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent?.Action == MessagingEvent && Pending.Count > 0)
            {
                OnMessageReceived(Pending.Dequeue());
            }
            return StartCommandResult.NotSticky;
        }

        /// <summary>
        /// A push arrives as with Firebase: the app's service (the subclass in the loaded assemblies) is started with the
        /// messaging event on the main loop and gets OnMessageReceived. False when the app has no messaging service.
        /// </summary>
        public static bool Deliver(IDictionary<string, string> data)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a != typeof(FirebaseMessagingService).Assembly)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                return false;
            }
            Pending.Enqueue(new RemoteMessage(data));
            Start(new Intent(Application.Context, type).SetAction(MessagingEvent));
            return true;
        }
    }
}
