/*
 * Receives Firebase push messages and turns them into alerts for the signed-in user, and stores
 * each refreshed messaging token in default shared preferences. A message's data payload is
 * checked against the logged-in user's guid. Its key_1 value is then split into either a tracking
 * number or an ePOP reference. The message is shown as an in-app dialog when this process is in
 * the foreground, or as a system notification otherwise. Tapping the dialog opens the tracking or
 * ePOP screen directly, while tapping the notification opens SplashActivity with the number as an
 * extra. The notification channel is created on every message before anything is posted.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Preference;
using Firebase.Messaging;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.JourneyTrackAnItem;
using SelveTor.Droid.JourneyMyHistory;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using System;
using System.Collections.Generic;
using SelveTor.Droid.Fragments;
using Android.Widget;

namespace SelveTor.Droid.FirebaseMessaging
{
    /// <summary>
    /// Not exported; messages reach it through the MESSAGING_EVENT intent filter that the Firebase
    /// library dispatches inside the app.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessageService : Firebase.Messaging.FirebaseMessagingService
    {
        #region CONSTANTS

        // Keys expected in the message's data payload. A missing title, body, key_1 or key_2 entry
        // makes the dictionary lookup throw, and the generic fallback notification in
        // SetupNotification is posted instead.
        private const string Title = "title";
        private const string Body = "body";
        private const string TrackingNumber = "key_1";
        private const string UserGuid = "key_2";
        // Used both by the channel created in CreateNotificationChannel and by every builder, so
        // on Android 8 and later each notification lands in that channel.
        private const string ChannelId = "1";

        // Intent extra keys under which a tapped system notification hands the tracking number or
        // the ePOP reference to SplashActivity; at most one of the two is set per notification.
        public static string KeyTrackingNumber = "Key_Tracking_Number";
        public static string KeyEpopReferenceNumber = "Key_ePOP_Reference_Number";
        // Shared-preferences key that holds the latest token written by OnNewToken.
        public const string NewFirebaseMessagingToken = "NewFirebaseMessagingToken";

        // A key_1 value ending in this suffix marks an ePOP reference rather than a tracking
        // number, e.g. AB123-EVTPC yields reference AB123 and an empty tracking number.
        private const string EpopPushNotificationSuffix = "-EVTPC";

        #endregion

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            // Only the data payload is read; the notification part of the RemoteMessage is not
            // used here.
            SetupNotification(message.Data);
        }

        public override void OnNewToken(string p0)
        {
            base.OnNewToken(p0);
            FireBaseToken(p0);
        }

        private void FireBaseToken(string refreshedToken)
        {
            // Apply writes asynchronously; this class only stores the token and does not send it
            // anywhere.
            PreferenceManager.GetDefaultSharedPreferences(this).Edit().PutString(NewFirebaseMessagingToken, refreshedToken).Apply();
        }

        private void SetupNotification(IDictionary<string, string> data)
        {
            try
            {
                // Anonymous users, and messages addressed to a different guid, are dropped without
                // any alert.
                if (LoginTokenHelper.IsAnonymousUser == false)
                {
                    if (IsNotificationForLoggedInUser(data[UserGuid]))
                    {
                        var title = data[Title];
                        var text = data[Body];
                        var trackingNumber = data[TrackingNumber];
                        var trackingNumberFormatted = string.Empty;
                        var epopReferenceNumber = string.Empty;

                        // A blank key_1 leaves both numbers empty, so tapping the notification
                        // just opens SplashActivity and tapping the dialog does nothing.
                        if (!string.IsNullOrWhiteSpace(trackingNumber))
                        {
                            if (trackingNumber.EndsWith(EpopPushNotificationSuffix, StringComparison.Ordinal))
                                epopReferenceNumber = trackingNumber.Replace(EpopPushNotificationSuffix, string.Empty);
                            else
                                trackingNumberFormatted = trackingNumber;
                        }

                        CreateNotificationChannel();

                        // If the foreground check or the dialog throws, the message falls back to
                        // a system notification so it is still shown.
                        try
                        {
                            if (IsAppInForeground())
                            {
                                AppForegroundShowDialog(title, text, trackingNumberFormatted, epopReferenceNumber);
                            }
                            else
                            {
                                AppBackgroundShowNotification(title, text, trackingNumberFormatted, epopReferenceNumber);
                            }
                        }
                        catch (Exception)
                        {
                            AppBackgroundShowNotification(title, text, trackingNumberFormatted, epopReferenceNumber);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping the block above, such as a missing payload key or a
                // keychain failure, posts a generic notification titled SelveTor with an empty
                // body that opens SplashActivity.
                Intent toMainIntent = new Intent(this, typeof(SplashActivity));
                ShowNotification(toMainIntent, "SelveTor", "");
            }
        }

        private void AppBackgroundShowNotification(string title, string message, string trackingNumber, string epopReferenceNumber)
        {
            // The tracking number takes precedence, so SplashActivity receives at most one of the
            // two extras.
            Intent intent = new Intent(this, typeof(SplashActivity));
            if (!string.IsNullOrWhiteSpace(trackingNumber))
            {
                intent.PutExtra(KeyTrackingNumber, trackingNumber);
            }
            else if (!string.IsNullOrWhiteSpace(epopReferenceNumber))
            {
                intent.PutExtra(KeyEpopReferenceNumber, epopReferenceNumber);
            }

            ShowNotification(intent, title, message);
        }

        private void ShowNotification(Intent intent, string messageTitle, string messageBody)
        {
            // The request code and the notification id are both fixed at 100. Each new push
            // therefore replaces the previous notification, and UpdateCurrent overwrites the
            // earlier pending intent's extras with this one's. Immutable is required for pending
            // intents on Android 12 and later.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 100, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            var notificationBuilder = SetupCustomPushNotification(messageTitle, messageBody);

            if (pendingIntent is not null && notificationBuilder is not null)
            {
                notificationBuilder.SetContentIntent(pendingIntent);
            }

            var notificationManager = NotificationManagerCompat.From(this);

            // If the user has turned notifications off for the app, the message is dropped
            // silently.
            if (notificationManager.AreNotificationsEnabled())
            {
                notificationManager.Notify(100, notificationBuilder.Build());
            }
        }

        private bool IsNotificationForLoggedInUser(string notificationUserGuid)
        {
            // Empty or whitespace guids never match, so such messages are ignored.
            if (string.IsNullOrWhiteSpace(notificationUserGuid))
            {
                return false;
            }

            var keychainUserGuid = new KeyChainHelper().GetKeyChainValue("guid").Key;

            // An ordinal, case-sensitive comparison with the keychain value stored under guid, so
            // a guid that differs only in case produces no alert.
            if (notificationUserGuid.Equals(keychainUserGuid))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void AppForegroundShowDialog(string title, string message, string trackingNumber, string epopReferenceNumber)
        {
            // The callback runs when the dialog's action is taken and navigates from whichever
            // activity App reports as current. If ApplicationContext is not App, or no activity is
            // current, the tap does nothing.
            ToastDialog toastDialog = new ToastDialog(title, message,
                () =>
                {
                    // The tracking number wins over the ePOP reference, matching the order used
                    // for the notification extras.
                    if (!string.IsNullOrWhiteSpace(trackingNumber))
                    {
                        if (ApplicationContext is App app)
                        {
                            Activity currentActivity = app.GetCurrentActivity();

                            if (currentActivity != null)
                            {
                                Intent intent = new Intent(this, typeof(TrackAnItemActivity));
                                intent.PutExtra("tracking_number", trackingNumber);
                                TransitionHelper.StartActivity(currentActivity, intent, FooterViewType.Own);
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(epopReferenceNumber))
                    {
                        if (ApplicationContext is App app)
                        {
                            Activity currentActivity = app.GetCurrentActivity();

                            if (currentActivity != null)
                            {
                                Intent intent = new Intent(this, typeof(ProofOfPostageLandingPageActivity));
                                intent.PutExtra("deferred_link_epop_reference_number_key", epopReferenceNumber);
                                TransitionHelper.StartActivity(currentActivity, intent, FooterViewType.Own);
                            }
                        }
                    }
                }
                , null);
            toastDialog.Show();
        }

        private bool IsAppInForeground()
        {
            // GetMyMemoryState fills in the importance of this process. Only Foreground counts, so
            // any lower importance gets a system notification instead of a dialog.
            var myProcessInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(myProcessInfo);


            return myProcessInfo.Importance == Importance.Foreground;
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26; older versions post notifications
            // without one.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }
            var name = "Push notifications";
            var chan1 = new NotificationChannel(ChannelId, name, NotificationImportance.High)
            {
                Importance = NotificationImportance.Max,
                LockscreenVisibility = NotificationVisibility.Public
            };
            // This assignment overrides the Max set in the initializer, so the channel ends with
            // High importance. Creating a channel with an existing id on every message does not
            // reset the settings the user has changed.
            chan1.Importance = NotificationImportance.High;
            chan1.SetShowBadge(true);
            var notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(chan1);
        }

        private NotificationCompat.Builder? SetupCustomPushNotification(string title, string message)
        {
            NotificationCompat.Builder? notificationBuilder;
            RemoteViews notificationSmall;
            RemoteViews notificationLarge;

            // When VersionHelper reports S, both a collapsed and an expanded custom layout are
            // attached; otherwise only the collapsed one is.
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.S))
            {
                notificationSmall = new RemoteViews(Android.App.Application.Context.PackageName, Resource.Layout.layout_notification_small);
                notificationSmall.SetImageViewResource(Resource.Id.img_notificationIcon, Resource.Mipmap.ic_launcher_round);
                notificationSmall.SetTextViewText(Resource.Id.txtNotificationTitle, title);
                notificationSmall.SetTextViewText(Resource.Id.txtNotificationMessage, message);
                notificationLarge = new RemoteViews(Android.App.Application.Context.PackageName, Resource.Layout.layout_notification_large);
                notificationLarge.SetImageViewResource(Resource.Id.img_notificationIcon, Resource.Mipmap.ic_launcher_round);
                notificationLarge.SetTextViewText(Resource.Id.txtNotificationTitle, title);
                notificationLarge.SetTextViewText(Resource.Id.txtNotificationMessage, message);

                // Auto-cancel dismisses the notification when tapped. ShowNotification attaches
                // the content intent afterwards.
                notificationBuilder = new NotificationCompat.Builder(this, ChannelId)
                    .SetAutoCancel(true)
                    .SetSmallIcon(Resource.Drawable.ic_stat_notification)
                    .SetDefaults((int)NotificationDefaults.Sound)
                    .SetVisibility(NotificationCompat.VisibilityPublic)
                    .SetCustomContentView(notificationSmall)
                    .SetCustomBigContentView(notificationLarge)
                    .SetColor(System.Drawing.Color.Red.ToArgb());
            }
            else
            {
                notificationSmall = new RemoteViews(Android.App.Application.Context.PackageName, Resource.Layout.layout_notification_small);
                notificationSmall.SetImageViewResource(Resource.Id.img_notificationIcon, Resource.Mipmap.ic_launcher_round);
                notificationSmall.SetTextViewText(Resource.Id.txtNotificationTitle, title);
                notificationSmall.SetTextViewText(Resource.Id.txtNotificationMessage, message);

                notificationBuilder = new NotificationCompat.Builder(this, ChannelId)
                    .SetAutoCancel(true)
                    .SetSmallIcon(Resource.Drawable.ic_stat_notification)
                    .SetDefaults((int)NotificationDefaults.Sound)
                    .SetVisibility(NotificationCompat.VisibilityPublic)
                    .SetCustomContentView(notificationSmall)
                    .SetColor(System.Drawing.Color.Red.ToArgb());
            }

            return notificationBuilder;
        }
    }
}
