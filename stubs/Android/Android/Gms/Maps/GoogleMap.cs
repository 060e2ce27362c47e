// Stand-in for the Google Maps SDK (Android.Gms.Maps): a map that records markers, camera moves and info windows,
// and that the stand-in device can tap (a marker, its info window, the map).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, GoogleMap, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, GoogleMap, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new((c, m) => new CameraPosition(latLng, c.Zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new((c, m) => new CameraPosition(latLng, m.ClampZoom(zoom), c.Tilt, c.Bearing));

        public static CameraUpdate ZoomTo(float zoom) => new((c, m) => new CameraPosition(c.Target, m.ClampZoom(zoom), c.Tilt, c.Bearing));

        /// <summary>Centres on the bounds at the largest zoom that shows them inside the map less the padding.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new((c, m) => m.Fit(bounds, padding, c));
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool MapToolbarEnabled { get; set; } = true;
    }

    /// <summary>Screen pixels of the map (the device's screen) against positions, in Web Mercator at the camera's zoom.</summary>
    public sealed class Projection : Java.Lang.Object
    {
        private readonly GoogleMap map;

        internal Projection(GoogleMap map)
        {
            this.map = map;
        }

        /// <summary>
        /// Ignores tilt, bearing and map padding, which the real projection takes into account.
        /// </summary>
        private double Scale => 256 * Math.Pow(2, map.CameraPosition.Zoom) * Sensors.ScreenDensity;

        public Android.Graphics.Point ToScreenLocation(LatLng location)
        {
            var (cx, cy) = GoogleMap.World(map.CameraPosition.Target);
            var (x, y) = GoogleMap.World(location);
            return new Android.Graphics.Point((int)Math.Round(map.Width / 2 + (x - cx) * Scale), (int)Math.Round(map.Height / 2 + (y - cy) * Scale));
        }

        public LatLng FromScreenLocation(Android.Graphics.Point point)
        {
            var (cx, cy) = GoogleMap.World(map.CameraPosition.Target);
            return GoogleMap.FromWorld(cx + (point.X - map.Width / 2) / Scale, cy + (point.Y - map.Height / 2) / Scale);
        }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        /// <summary>
        /// Android's terrain and hybrid map types are not declared here.
        /// </summary>
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;

        public interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface IOnMarkerClickListener
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnMapClickListener
        {
            void OnMapClick(LatLng point);
        }

        public interface IOnCameraIdleListener
        {
            void OnCameraIdle();
        }

        public interface IOnCameraMoveListener
        {
            void OnCameraMove();
        }

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);

            View GetInfoWindow(Marker marker);
        }

        public interface ICancelableCallback
        {
            void OnCancel();

            void OnFinish();
        }

        private readonly List<Marker> markers = new();
        private int markerCount;
        private IOnInfoWindowClickListener infoWindowClick;
        private IOnMarkerClickListener markerClick;
        private IOnMapClickListener mapClick;
        private IOnCameraIdleListener cameraIdle;
        private IOnCameraMoveListener cameraMove;
        private IInfoWindowAdapter infoWindowAdapter;
        private int padLeft, padTop, padRight, padBottom;

        internal GoogleMap(SupportMapFragment fragment)
        {
            Fragment = fragment;
            Projection = new Projection(this);
        }

        /// <summary>The maps of live map fragments, newest last (for the device's screen and taps).</summary>
        public static List<GoogleMap> Shown { get; } = new();

        public SupportMapFragment Fragment { get; }

        public IReadOnlyList<Marker> Markers => markers;

        /// <summary>Every camera position the map moved to, in order.</summary>
        public List<CameraPosition> CameraMoves { get; } = new();

        public Marker InfoWindowMarker { get; private set; }

        /// <summary>The view of the open info window (the adapter's, or the title and snippet).</summary>
        public View InfoWindowView { get; private set; }

        public string ContentDescription { get; private set; }

        public CameraPosition CameraPosition { get; private set; } = new(new LatLng(0, 0), 2, 0, 0);

        /// <summary>
        /// Fixed here; on the real map the maximum depends on the map type and the place shown.
        /// </summary>
        public float MaxZoomLevel => 21f;

        public float MinZoomLevel => 2f;

        public int MapType { get; set; } = MapTypeNormal;

        /// <summary>
        /// Set freely here; the real map throws a SecurityException when no location permission is
        /// granted.
        /// </summary>
        public bool MyLocationEnabled { get; set; }

        public UiSettings UiSettings { get; } = new();

        public Projection Projection { get; }

        internal double Width => Sensors.ScreenWidth;

        internal double Height => Sensors.ScreenHeight;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options ?? new MarkerOptions(), ++markerCount);
            markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            markers.Clear();
            ShowInfoWindow(null);
        }

        /// <summary>As on Android, the description is the map view's.</summary>
        public void SetContentDescription(string description)
        {
            ContentDescription = description;
            if (Fragment?.MapView != null)
            {
                Fragment.MapView.ContentDescription = description;
            }
        }

        /// <summary>
        /// Here the padding only narrows NewLatLngBounds fits; on the real map it also shifts the
        /// camera target to the middle of the padded area.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
            padLeft = left;
            padTop = top;
            padRight = right;
            padBottom = bottom;
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => infoWindowAdapter = adapter;

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => infoWindowClick = listener;

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => markerClick = listener;

        public void SetOnMapClickListener(IOnMapClickListener listener) => mapClick = listener;

        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => cameraIdle = listener;

        public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => cameraMove = listener;

        public void MoveCamera(CameraUpdate update)
        {
            MoveTo(update.Apply(CameraPosition, this));
            MainLoop.Post(() => cameraIdle?.OnCameraIdle());
        }

        public void AnimateCamera(CameraUpdate update) => AnimateCamera(update, 300, null);

        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            // The camera jumps to the target at once and one move is reported; the real map
            // animates through in-between positions, calling the move listener on each frame.
            MoveTo(update.Apply(CameraPosition, this));
            MainLoop.Post(() =>
            {
                callback?.OnFinish();
                cameraIdle?.OnCameraIdle();
            }, durationMs);
        }

        private void MoveTo(CameraPosition position)
        {
            CameraPosition = position;
            CameraMoves.Add(position);
            MainLoop.Post(() => cameraMove?.OnCameraMove());
        }

        internal float ClampZoom(float zoom) => Math.Clamp(zoom, MinZoomLevel, MaxZoomLevel);

        internal CameraPosition Fit(LatLngBounds bounds, int padding, CameraPosition current)
        {
            var (x1, y1) = World(new LatLng(bounds.Northeast.Latitude, bounds.Southwest.Longitude));
            var (x2, y2) = World(new LatLng(bounds.Southwest.Latitude, bounds.Northeast.Longitude));
            double w = Math.Max(1, Width - padLeft - padRight - 2 * padding), h = Math.Max(1, Height - padTop - padBottom - 2 * padding);
            double dx = Math.Max(Math.Abs(x2 - x1), 1e-9), dy = Math.Max(Math.Abs(y2 - y1), 1e-9);
            double zoom = Math.Log2(Math.Min(w / dx, h / dy) / (256 * Sensors.ScreenDensity));
            // Keeps the current tilt and bearing; the real bounds update sets both to zero.
            return new CameraPosition(bounds.Center, ClampZoom((float)zoom), current.Tilt, current.Bearing);
        }

        internal static (double X, double Y) World(LatLng p)
        {
            double sin = Math.Sin(p.Latitude * Math.PI / 180);
            return ((p.Longitude + 180) / 360, 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI));
        }

        internal static LatLng FromWorld(double x, double y)
        {
            double n = Math.PI - 2 * Math.PI * y;
            return new LatLng(180 / Math.PI * Math.Atan(Math.Sinh(n)), x * 360 - 180);
        }

        internal void RemoveMarker(Marker marker)
        {
            markers.Remove(marker);
            if (InfoWindowMarker == marker)
            {
                ShowInfoWindow(null);
            }
        }

        internal void ShowInfoWindow(Marker marker)
        {
            InfoWindowMarker = marker;
            // A view from GetInfoContents stands alone here; the real map wraps it in its default
            // window frame.
            InfoWindowView = marker == null ? null : infoWindowAdapter?.GetInfoWindow(marker) ?? infoWindowAdapter?.GetInfoContents(marker);
            Fragment?.MapView?.ShowInfoWindow(InfoWindowView, marker);
        }

        /// <summary>The device taps a marker: the click listener runs; unless it consumed the tap, the info window opens and the camera centres.</summary>
        public void TapMarker(Marker marker)
        {
            if (markerClick?.OnMarkerClick(marker) == true)
            {
                return;
            }
            ShowInfoWindow(marker);
            AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
        }

        /// <summary>The device taps the open info window.</summary>
        public void TapInfoWindow()
        {
            if (InfoWindowMarker != null)
            {
                infoWindowClick?.OnInfoWindowClick(InfoWindowMarker);
            }
        }

        /// <summary>The device taps the map away from markers: the info window closes.</summary>
        public void TapMap(LatLng point)
        {
            ShowInfoWindow(null);
            mapClick?.OnMapClick(point ?? CameraPosition.Target);
        }

        /// <summary>What the device prints for this map: the camera, then one line per visible marker.</summary>
        public IEnumerable<string> ScreenLines()
        {
            yield return FormattableString.Invariant($"map ({CameraPosition.Target.Latitude:0.#####}, {CameraPosition.Target.Longitude:0.#####}) zoom {CameraPosition.Zoom:0.#}, {markers.Count} markers");
            foreach (var m in markers.Where(m => m.Visible))
            {
                yield return m.ToString();
            }
        }
    }

    /// <summary>The view a map fragment shows; it holds the info window's view while one is open.</summary>
    public class MapView : Android.Widget.FrameLayout
    {
        public MapView(Android.Content.Context context) : base(context) { }

        public GoogleMap Map { get; internal set; }

        internal void ShowInfoWindow(View infoWindow, Marker marker)
        {
            RemoveAllViews();
            if (infoWindow == null && marker != null)
            {
                infoWindow = new Android.Widget.TextView(Context) { Text = string.Join("\n", new[] { marker.Title, marker.Snippet }.Where(s => !string.IsNullOrEmpty(s))) };
            }
            if (infoWindow != null)
            {
                infoWindow.Click += (s, e) => Map?.TapInfoWindow();
                AddView(infoWindow);
            }
        }
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        private GoogleMap map;

        public SupportMapFragment() { }

        public static SupportMapFragment NewInstance() => new();

        public MapView MapView { get; private set; }

        internal GoogleMap Map
        {
            get
            {
                if (map == null)
                {
                    map = new GoogleMap(this);
                    GoogleMap.Shown.Add(map);
                }
                return map;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MapView = new MapView(inflater?.Context ?? Activity) { Map = Map, ContentDescription = Map.ContentDescription };
            return MapView;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (map != null)
            {
                GoogleMap.Shown.Remove(map);
            }
        }

        /// <summary>The map is ready once the main loop runs on; the callback gets it there.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => MainLoop.Post(() => callback.OnMapReady(Map));
    }
}
