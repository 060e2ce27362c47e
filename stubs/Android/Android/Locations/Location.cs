// Stand-in for android.location: positions come from the stand-in device's `location` command (StandIn.Sensors).
using System;
using System.Collections.Generic;
using Android.OS;
using StandIn;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Accuracy { get; set; }

        public long Time { get; set; }

        public float DistanceTo(Location dest)
        {
            DistanceBetween(Latitude, Longitude, dest.Latitude, dest.Longitude, out float d);
            return d;
        }

        /// <summary>
        /// A haversine on a sphere of radius 6371 km; Android measures on the WGS84 ellipsoid, so
        /// distances differ slightly.
        /// </summary>
        private static void DistanceBetween(double lat1, double lng1, double lat2, double lng2, out float metres)
        {
            const double r = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLng = (lng2 - lng1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            metres = (float)(2 * r * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
        }

        /// <summary>The device's current position as a Location, or null before the device sets one.</summary>
        internal static Location Current(string provider)
        {
            var p = Sensors.Location;
            return p == null ? null : new Location(provider) { Latitude = p.Value.Latitude, Longitude = p.Value.Longitude, Accuracy = 5, Time = MainLoop.Now };
        }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    /// <summary>Context.GetSystemService(LocationService). Listeners hear each position the device sets.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string FusedProvider = "fused";

        private readonly List<(string Provider, ILocationListener Listener)> listeners = new();

        public LocationManager()
        {
            Sensors.LocationChanged += Deliver;
        }

        /// <summary>
        /// Fixed true here; on Android it follows the device's location setting.
        /// </summary>
        public virtual bool IsLocationEnabled => true;

        public virtual bool IsProviderEnabled(string provider) => provider is GpsProvider or NetworkProvider or FusedProvider;

        public virtual Location GetLastKnownLocation(string provider) => Location.Current(provider);

        /// <summary>
        /// minTimeMs and minDistanceM are ignored: every position the device sets reaches the
        /// listener, where Android throttles updates by them.
        /// </summary>
        public virtual void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            listeners.Add((provider, listener));
            var now = Location.Current(provider);
            if (now != null)
            {
                MainLoop.Post(() => listener.OnLocationChanged(now));
            }
        }

        public virtual void RemoveUpdates(ILocationListener listener) => listeners.RemoveAll(l => l.Listener == listener);

        private void Deliver()
        {
            foreach (var (provider, listener) in listeners.ToArray())
            {
                var now = Location.Current(provider);
                MainLoop.Post(() => listener.OnLocationChanged(now));
            }
        }
    }
}
