// Stand-in for MAUI Essentials' DeviceDisplay: the stand-in device's portrait screen.
using StandIn;

namespace Microsoft.Maui.Devices
{
    public enum DisplayOrientation
    {
        Unknown = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Orientation is fixed at Portrait, even when the sensor width exceeds the height, while
        /// MAUI reports the display's actual orientation.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new(Sensors.ScreenWidth, Sensors.ScreenHeight, Sensors.ScreenDensity, DisplayOrientation.Portrait);
    }
}
