// Stand-in for the Google Maps SDK's model types (Android.Gms.Maps.Model): positions, bounds, markers, icons.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Clamp(latitude, -90, 90);
            // The longitude is kept as given here, while the Maps SDK normalizes it into [-180,
            // 180), so 190 stays 190 rather than becoming -170.
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// No check is made here, while the SDK throws IllegalArgumentException when the northeast
        /// latitude is below the southwest latitude.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        /// <summary>
        /// This is a plain average of the corner longitudes, while the SDK's center allows for
        /// bounds that cross the 180th meridian.
        /// </summary>
        public LatLng Center => new((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> points = new();

            public Builder Include(LatLng point)
            {
                points.Add(point);
                return this;
            }

            /// <summary>As the SDK: no point included is an IllegalStateException.</summary>
            public LatLngBounds Build()
            {
                if (points.Count == 0)
                {
                    throw new Java.Lang.IllegalStateException("no included points");
                }
                // Longitudes take a plain minimum and maximum here, while the SDK's builder picks
                // the narrower span: points at 170 and -170 give a 340-degree box here but a
                // 20-degree box across the 180th meridian in the SDK.
                double s = double.MaxValue, w = double.MaxValue, n = double.MinValue, e = double.MinValue;
                foreach (var p in points)
                {
                    s = Math.Min(s, p.Latitude);
                    n = Math.Max(n, p.Latitude);
                    w = Math.Min(w, p.Longitude);
                    e = Math.Max(e, p.Longitude);
                }
                return new LatLngBounds(new LatLng(s, w), new LatLng(n, e));
            }
        }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string description)
        {
            Description = description;
        }

        /// <summary>What the icon is: a drawable's name or "default hue".</summary>
        public string Description { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f;
        public const float HueGreen = 120f;
        public const float HueAzure = 210f;

        public static BitmapDescriptor FromResource(int resourceId) => new(StandIn.ResourceIds.NameOf(resourceId) ?? "resource " + resourceId);

        public static BitmapDescriptor DefaultMarker() => new("default");

        public static BitmapDescriptor DefaultMarker(float hue) => new("default hue " + hue.ToString(CultureInfo.InvariantCulture));
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Marker(GoogleMap map, MarkerOptions options, int number)
        {
            this.map = map;
            Id = "m" + number;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>The icon last set (what the stand-in's screen shows for the marker).</summary>
        public BitmapDescriptor Icon { get; private set; }

        public bool IsInfoWindowShown => map.InfoWindowMarker == this;

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        public void ShowInfoWindow() => map.ShowInfoWindow(this);

        public void HideInfoWindow()
        {
            if (IsInfoWindowShown)
            {
                map.ShowInfoWindow(null);
            }
        }

        public void Remove() => map.RemoveMarker(this);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "marker {0} ({1:0.#####}, {2:0.#####}) \"{3}\" [{4}]{5}", Id, Position?.Latitude, Position?.Longitude, Title, Icon?.Description ?? "default", IsInfoWindowShown ? " info-window" : "");
    }
}
