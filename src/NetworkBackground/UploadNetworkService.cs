/*
 * On each start command, reads the messaging token saved in preferences, or fetches one from
 * Firebase Messaging and saves it when that completes, then registers the device with the Azure
 * registration service. Registration is skipped for anonymous users. It is also skipped when the
 * token equals the last uploaded one and an installation id exists, or while another registration
 * holds NetworkCallLockManager's device lock. Only a successful response stores the installation
 * id and token, so a failure is retried on the next start.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using AndroidX.Preference;
using Firebase.Messaging;
using Library.SelveTor.Portable.Models.Azure;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.FirebaseMessaging;
using SelveTor.Droid.HelperGeneral;
using Task = Android.Gms.Tasks.Task;

namespace SelveTor.Droid.NetworkBackground
{
    /// <summary>
    /// Registers the signed-in user's device for pushes: whenever the messaging token differs from
    /// the one last uploaded (or the device has no registration), the device is put under its
    /// installation id with the token and the user's guid.
    /// </summary>
    [Service(Exported = false)]
    public class UploadNetworkService : Service, IOnCompleteListener
    {
        /// <summary>
        /// Preference key for the token last uploaded; it is compared with the current token to
        /// skip repeat registrations.
        /// </summary>
        private const string StoredTokenKey = "StoredFirebaseMessagingToken";

        public static UploadNetworkService Instance { get; private set; }

        public override void OnCreate()
        {
            base.OnCreate();
            Instance = this;
            // Frees the setup lock a starter took through IsUploadNetworkServiceSetupInProgress,
            // so the service can be started again.
            NetworkCallLockManager.SetUploadNetworkServiceSetupIsNotInProgress();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            CheckAndUploadDevice();
            // NotSticky: the system does not restart the service with a null intent if the service
            // is killed.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent) => null;

        public override void OnDestroy()
        {
            Instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Uses the token the messaging service stored; asks the messaging SDK when there is none.
        /// </summary>
        public void CheckAndUploadDevice()
        {
            string token = PreferenceManager.GetDefaultSharedPreferences(this).GetString(FirebaseMessageService.NewFirebaseMessagingToken, null);
            if (string.IsNullOrEmpty(token))
            {
                // Runs asynchronously; OnComplete on this service receives the result.
                Firebase.Messaging.FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this);
            }
            else
            {
                // The returned task is not awaited; exceptions are caught inside
                // UploadDeviceAsync.
                _ = UploadDeviceAsync(token);
            }
        }

        public void OnComplete(Task task)
        {
            // A failed or empty result does nothing, so the next start asks again.
            if (task.IsSuccessful && task.Result?.ToString() is string token && !string.IsNullOrEmpty(token))
            {
                PreferenceManager.GetDefaultSharedPreferences(this).Edit().PutString(FirebaseMessageService.NewFirebaseMessagingToken, token).Apply();
                _ = UploadDeviceAsync(token);
            }
        }

        private async System.Threading.Tasks.Task UploadDeviceAsync(string token)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            // IsDeviceRegistrationInProgress comes last because it takes the lock. If it ran
            // before a skip check, the return would never reach the finally below, and the lock
            // would never be freed.
            if (LoginTokenHelper.IsAnonymousUser || (token == preferences.GetString(StoredTokenKey, null) && PreferencesHelper.HasInstallationId())
                || NetworkCallLockManager.IsDeviceRegistrationInProgress())
            {
                return;
            }
            try
            {
                var keyChainHelper = new KeyChainHelper();
                // A new guid is used until a registration succeeds, so a retry after a failure
                // sends a different id.
                string installationId = PreferencesHelper.HasInstallationId() ? PreferencesHelper.GetInstallationId() : Guid.NewGuid().ToString();
                var helperModel = BaseHelper.CreateHttpHelperModel(this, keyChainHelper.GetKeyChainValue("Azure Registration ClientId").Key, keyChainHelper.GetKeyChainValue("Azure Registration ClientSecret").Key);
                var response = await new AzureRegisterDeviceService(HttpClientHelper.Instance, helperModel).RegisterAsync(new DeviceRegistrationModel
                {
                    InstallationId = installationId,
                    Platform = "fcm",
                    PushChannel = token,
                    Tags = new List<string> { keyChainHelper.GetKeyChainValue(EncryptionStringResources.guid).Key }
                });
                if (response.IsSuccess)
                {
                    PreferencesHelper.SetInstallationId(installationId);
                    preferences.Edit().PutString(StoredTokenKey, token).Apply();
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(UploadDeviceAsync));
            }
            finally
            {
                // Frees the device lock after success, failure or exception.
                NetworkCallLockManager.SetDeviceRegistrationIsNotInProgress();
            }
        }
    }
}
