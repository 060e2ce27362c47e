// Stand-in for Play Core's in-app updates: the store never has an update for the stand-in device.
using Android.App;
using Android.Content;
using Xamarin.Google.Android.Play.Core.Install;
using Xamarin.Google.Android.Play.Core.Install.Model;
using Xamarin.Google.Android.Play.Core.Tasks;

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    public class AppUpdateInfo : Java.Lang.Object
    {
        public int UpdateAvailability() => Install.Model.UpdateAvailability.UpdateNotAvailable;

        public int AvailableVersionCode() => 0;

        public bool IsUpdateTypeAllowed(int appUpdateType) => false;
    }

    public interface IAppUpdateManager
    {
        Task AppUpdateInfo { get; }

        bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode);

        void RegisterListener(IInstallStateUpdatedListener listener);

        void UnregisterListener(IInstallStateUpdatedListener listener);

        Task CompleteUpdate();
    }

    public static class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(Context context) => new NoUpdates();

        private sealed class NoUpdates : Java.Lang.Object, IAppUpdateManager
        {
            public Task AppUpdateInfo => new(new AppUpdateInfo());

            public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode) => false;

            public void RegisterListener(IInstallStateUpdatedListener listener) { }

            public void UnregisterListener(IInstallStateUpdatedListener listener) { }

            public Task CompleteUpdate() => new(null);
        }
    }
}
