// Stand-in for Google Play services' Android.Gms.Common: Play services are present on the stand-in device.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new();

        /// <summary>
        /// Always reports success here, whatever the device; the real check inspects the installed
        /// Play services.
        /// </summary>
        public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public virtual bool IsUserResolvableError(int errorCode) => errorCode is ConnectionResult.ServiceMissing or ConnectionResult.ServiceVersionUpdateRequired or ConnectionResult.ServiceDisabled;

        public virtual string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            ConnectionResult.ServiceVersionUpdateRequired => "SERVICE_VERSION_UPDATE_REQUIRED",
            ConnectionResult.ServiceDisabled => "SERVICE_DISABLED",
            _ => "UNKNOWN_ERROR_CODE(" + errorCode + ")",
        };

        public virtual bool ShowErrorDialogFragment(Activity activity, int errorCode, int requestCode)
        {
            if (!IsUserResolvableError(errorCode))
            {
                return false;
            }
            // Prints a screen line instead of showing Android's error dialog.
            StandIn.Screen.AddLine("play-services", GetErrorString(errorCode));
            return true;
        }
    }
}
