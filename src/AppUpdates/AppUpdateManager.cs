using Android.App;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Shared.AppUpdate;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Install;
using Xamarin.Google.Android.Play.Core.Install.Model;
using Xamarin.Google.Android.Play.Core.Tasks;
using Task = Xamarin.Google.Android.Play.Core.Tasks.Task;

namespace SelveTor.Droid.AppUpdates
{
    /// <summary>
    /// Runs the update schedule of the app config once per process, on the first screen created
    /// after the config arrived, and asks the store for a flexible (300) or immediate (200) update
    /// when one is due and the store has one.
    /// </summary>
    public class AppUpdateManager : AppUpdateManagerBase<Activity>, IOnCompleteListener
    {
        private const int FlexibleUpdateResultCode = 300;
        private const int ImmediateUpdateResultCode = 200;

        private AppUpdateSettings settings;
        private IAppUpdateManager storeUpdateManager;
        private int requestedUpdateType;

        public static AppUpdateManager Instance { get; } = new AppUpdateManager();

        public bool HasCheckedForUpdates { get; private set; }

        /// <summary>
        /// The update settings of the latest app config.
        /// </summary>
        public void SetSettings(AppUpdateSettings appUpdateSettings)
        {
            settings = appUpdateSettings ?? settings;
        }

        /// <summary>
        /// Without settings yet, the next screen tries again.
        /// </summary>
        public void StartUpdateCheck(Activity activity)
        {
            if (settings == null)
            {
                return;
            }
            HasCheckedForUpdates = true;
            Init(activity, settings);
        }

        /// <summary>
        /// An immediate update is required, so dismissing it asks again.
        /// </summary>
        public void ImmediateUpdateDismissed(Activity activity)
        {
            CurrentView = activity;
            ShowImmediateUpdate();
        }

        /// <summary>
        /// The flexible update downloads in the background and installs once downloaded.
        /// </summary>
        public void FlexDownloadStarted()
        {
            storeUpdateManager?.RegisterListener(new DownloadedListener(storeUpdateManager));
        }

        protected override void Init()
        {
            storeUpdateManager ??= AppUpdateManagerFactory.Create(Application.Context);
            CheckUpdate();
        }

        protected override void ShowFlexibleUpdate() => RequestUpdate(AppUpdateType.Flexible);

        protected override void ShowImmediateUpdate() => RequestUpdate(AppUpdateType.Immediate);

        private void RequestUpdate(int updateType)
        {
            requestedUpdateType = updateType;
            storeUpdateManager?.AppUpdateInfo.AddOnCompleteListener(this);
        }

        public void OnComplete(Task task)
        {
            if (task.IsSuccessful && task.Result is AppUpdateInfo info
                && info.UpdateAvailability() == UpdateAvailability.UpdateAvailable && info.IsUpdateTypeAllowed(requestedUpdateType) && CurrentView != null)
            {
                storeUpdateManager.StartUpdateFlowForResult(info, requestedUpdateType, CurrentView,
                    requestedUpdateType == AppUpdateType.Immediate ? ImmediateUpdateResultCode : FlexibleUpdateResultCode);
            }
        }

        private class DownloadedListener : Java.Lang.Object, IInstallStateUpdatedListener
        {
            private readonly IAppUpdateManager manager;

            public DownloadedListener(IAppUpdateManager manager)
            {
                this.manager = manager;
            }

            public void OnStateUpdate(InstallState state)
            {
                if (state.InstallStatus() == InstallStatus.Downloaded)
                {
                    manager.UnregisterListener(this);
                    manager.CompleteUpdate();
                }
            }
        }
    }
}
