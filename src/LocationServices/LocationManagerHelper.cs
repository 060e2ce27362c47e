/*
 * Wraps the Android LocationManager for one activity. StartLocation either requests the location
 * permission and stops there, or subscribes this object to whichever of the GPS and network
 * providers are enabled. Each fix, including a cached one, is forwarded to the activity. Updates
 * begin only when StartLocation is called again after permission is granted, and StopLocation
 * unsubscribes.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Interface;

namespace SelveTor.Droid.LocationServices
{
    /// <summary>
    /// Follows the device's position for a screen: asks for the location permission when it is
    /// missing (the screen's OnRequestPermissionsResult gets the request code), else listens to the
    /// enabled providers and tells the screen when it is an ILocationManager.
    /// </summary>
    public class LocationManagerHelper : Java.Lang.Object, ILocationListener
    {
        private readonly Activity activity;
        private readonly LocationManager locationManager;

        public LocationManagerHelper(Activity activity)
        {
            this.activity = activity;
            // With a null activity the manager stays null, so every method either does nothing or
            // reports false.
            locationManager = activity?.GetSystemService(Context.LocationService) as LocationManager;
        }

        public bool IsProvidersEnabled()
        {
            return locationManager != null && (locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider));
        }

        public void StartLocation(int requestCode)
        {
            if (activity == null)
            {
                return;
            }
            // Either permission is enough. Both are requested only when neither is granted, and
            // the result reaches the activity's OnRequestPermissionsResult with requestCode.
            if (!PermissionRequestHelper.IsPermissionGranted(activity, Android.Manifest.Permission.AccessFineLocation)
                && !PermissionRequestHelper.IsPermissionGranted(activity, Android.Manifest.Permission.AccessCoarseLocation))
            {
                ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }, requestCode);
                return;
            }
            foreach (var provider in new[] { LocationManager.GpsProvider, LocationManager.NetworkProvider })
            {
                if (locationManager?.IsProviderEnabled(provider) == true)
                {
                    // Each provider reports at most every 10000 ms and after at least 10 m of
                    // movement, so both providers may send fixes.
                    locationManager.RequestLocationUpdates(provider, 10000, 10, this);
                }
            }
            (activity as ILocationManager)?.LocationStarted();
            // GPS's cached fix is preferred over the network's and is sent at once, so the screen
            // need not wait for the first update.
            var last = locationManager?.GetLastKnownLocation(LocationManager.GpsProvider) ?? locationManager?.GetLastKnownLocation(LocationManager.NetworkProvider);
            if (last != null)
            {
                OnLocationChanged(last);
            }
        }

        public void StopLocation()
        {
            locationManager?.RemoveUpdates(this);
        }

        public void OnLocationChanged(Location location)
        {
            (activity as ILocationManager)?.LocationUpdated(location);
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
    }
}
