// Stand-in device inputs for the Android SDK stand-ins: what the device's commands set or deliver
// (location, camera scan, push, AR image, biometrics, picked media) and the screen size.
using System;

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
    }
}
