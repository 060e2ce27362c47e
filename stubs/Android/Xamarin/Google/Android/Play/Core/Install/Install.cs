// Stand-in for Play Core's install state (an update's download and install progress).
namespace Xamarin.Google.Android.Play.Core.Install
{
    public interface IInstallStateUpdatedListener
    {
        void OnStateUpdate(InstallState state);
    }

    public class InstallState : Java.Lang.Object
    {
        private readonly int status;

        public InstallState(int status)
        {
            this.status = status;
        }

        public int InstallStatus() => status;
    }
}

namespace Xamarin.Google.Android.Play.Core.Install.Model
{
    public static class AppUpdateType
    {
        public const int Flexible = 0;
        public const int Immediate = 1;
    }

    public static class UpdateAvailability
    {
        public const int Unknown = 0;
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
        public const int DeveloperTriggeredUpdateInProgress = 3;
    }

    public static class InstallStatus
    {
        public const int Unknown = 0;
        public const int Pending = 1;
        public const int Downloading = 2;
        public const int Installing = 3;
        public const int Installed = 4;
        public const int Failed = 5;
        public const int Canceled = 6;
        public const int Downloaded = 11;
    }
}
