// Stand-in device inputs for the Android SDK stand-ins: what the device's commands set or deliver
// (location, camera scan, push, AR image, biometrics, picked media) and the screen size.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn
{
    public enum BiometricAnswer
    {
        Success,
        Fail,
        Cancel,
    }

    public static class Sensors
    {
        public static double ScreenWidth { get; set; } = 1080;

        public static double ScreenHeight { get; set; } = 2400;

        public static double ScreenDensity { get; set; } = 2.75;

        /// <summary>The file the camera/media picker returns; null means the user backs out.</summary>
        public static string MediaPickPath { get; set; }

        /// <summary>The device's position (null until the device sets one with `location`).</summary>
        public static (double Latitude, double Longitude)? Location { get; private set; }

        /// <summary>Raised on the main thread when the device's position changes.</summary>
        public static event Action LocationChanged;

        public static void SetLocation(double latitude, double longitude)
        {
            Location = (latitude, longitude);
            LocationChanged?.Invoke();
        }

        public static bool BiometricsEnrolled { get; set; } = true;

        /// <summary>How the next biometric prompt is answered.</summary>
        public static BiometricAnswer Biometrics { get; set; } = BiometricAnswer.Success;

        /// <summary>The camera reads a barcode or text: the barcode scanner that is analysing gets it, else the running text reader. False when neither runs.</summary>
        public static bool Scan(string text) => ZXing.Net.Mobile.Platforms.Android.ZXingScannerFragment.Deliver(text) || Android.Gms.Vision.CameraSource.Deliver(text);

        /// <summary>A push message arrives with these data pairs. False when the app has no messaging service.</summary>
        public static bool Push(IDictionary<string, string> data) => Firebase.Messaging.FirebaseMessagingService.Deliver(data);

        /// <summary>The AR camera sees the named image. False when no AR view with a session knows it.</summary>
        public static bool ArImage(string name) => Google.AR.Sceneform.ArSceneView.Live.ToList().Count(v => v.See(name)) > 0;

        /// <summary>The user drags (and with a zoom, pinches) the newest map to centre on a point. False when no map is shown.</summary>
        public static bool MoveMap(double latitude, double longitude, float? zoom)
        {
            var map = Android.Gms.Maps.GoogleMap.Shown.LastOrDefault();
            var target = new Android.Gms.Maps.Model.LatLng(latitude, longitude);
            map?.MoveCamera(zoom.HasValue ? Android.Gms.Maps.CameraUpdateFactory.NewLatLngZoom(target, zoom.Value) : Android.Gms.Maps.CameraUpdateFactory.NewLatLng(target));
            return map != null;
        }

        /// <summary>The user taps marker n (from 1, in the order the newest map lists them). False when there is none.</summary>
        public static bool TapMarker(int number)
        {
            var map = Android.Gms.Maps.GoogleMap.Shown.LastOrDefault();
            var marker = map?.Markers.Where(m => m.Visible).ElementAtOrDefault(number - 1);
            if (marker == null)
            {
                return false;
            }
            map.TapMarker(marker);
            return true;
        }
    }
}
