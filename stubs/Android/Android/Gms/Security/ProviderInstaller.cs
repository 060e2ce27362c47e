// Stand-in for Google Play services' ProviderInstaller: the security provider is always up to date.
using Android.Content;

namespace Android.Gms.Security
{
    public static class ProviderInstaller
    {
        public interface IProviderInstallListener
        {
            void OnProviderInstalled();

            void OnProviderInstallFailed(int errorCode, Intent recoveryIntent);
        }

        public static void InstallIfNeeded(Context context) { }

        public static void InstallIfNeededAsync(Context context, IProviderInstallListener listener)
        {
            StandIn.MainLoop.Post(listener.OnProviderInstalled);
        }
    }
}
