/*
 * Shows nearby service locations as pins on a Google Map and routes map events back to the hosting
 * screens. The map arrives asynchronously through OnMapReady, which wires listeners, sets the
 * default zoom and positions the camera. Callers then pass filtered results to UpdateMap, which
 * redraws every pin and frames them. The shared canMoveMap flag separates camera moves made by
 * this code from moves made by the user: it is cleared before each programmatic move and restored
 * by EnableMapMove after a delay. Only user moves reach OnCameraIdle, which can trigger a search
 * of the visible area or widen the result offset when the user zooms out.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.LocationServices;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.RecycleView.Helper;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Tealium;
using Android.Views.Accessibility;
using AndroidX.Core.Content;
using SelveTor.Droid.Base;
using Uri = Android.Net.Uri;
using ImageView = Android.Widget.ImageView;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    /// <summary>
    /// Implements the map-ready, marker, info-window, map-click and camera-idle listener interfaces
    /// itself, so the GoogleMap calls back into this instance once OnMapReady registers it.
    /// </summary>
    public class ServicesNearYouMapFragment : SupportMapFragment, IOnMapReadyCallback,
         GoogleMap.IOnInfoWindowClickListener, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnMapClickListener,
        GoogleMap.IOnCameraIdleListener
    {
        /// <summary>
        /// Rebuilt on each UpdateMap call and installed as the map's info window adapter.
        /// </summary>
        private ServicesNearYouInforWindow infoWindowAdapter;
        private GoogleMap mMap;
        /// <summary>
        /// The marker whose pin currently shows the selected icon; OnMarkerClick swaps it and
        /// resets the previous one.
        /// </summary>
        private Marker selectedMarker;
        /// <summary>
        /// True only when camera moves should count as user moves; OnCameraIdle ignores everything
        /// while it is false.
        /// </summary>
        public bool canMoveMap;
        private readonly LatLng CentreLondonCoord = new LatLng(51.499615, -0.129765);
        private Handler moveMapHandler;
        /// <summary>
        /// Three quarters of the map's maximum zoom, computed in GetDefaultZoomValue once the map
        /// exists; used whenever the camera centres on a single point.
        /// </summary>
        private float defaultZoomValue;
        /// <summary>
        /// Set only by the two-argument constructor; when present, OnMapReady opens the map on this
        /// location with its info window shown.
        /// </summary>
        private readonly OfficeLocation startOfficeLocation = null;
        /// <summary>
        /// Padding in pixels around the bounds fitted in UpdateMap.
        /// </summary>
        private readonly int boundsPadding = 300;
        /// <summary>
        /// Milliseconds waited before canMoveMap is restored after a programmatic move; the
        /// marker-click animation uses half of it.
        /// </summary>
        private readonly int animationDelay = 600;
        private IServicesNearYouOffset iServicesNearYouOffset;
        /// <summary>
        /// Zoom level last used as the baseline in OnCameraIdle; zero means no baseline has been
        /// recorded yet.
        /// </summary>
        private float lastZoom;
        private float currentZoom;
        private LocationManagerHelper locationManagerHelper;

        #region Pin left id's
        public static readonly int ResourceMapPostbox = Resource.Drawable.iconPostboxPin;
        public static readonly int ResourceMapPostboxSelected = Resource.Drawable.iconPostboxPinSelected;
        public static readonly int ResourceMapLockerbank = Resource.Drawable.iconLockerbankPin;
        public static readonly int ResourceMapParcelLockerbankSelected = Resource.Drawable.iconLockerbankPinSelected;
        public static readonly int ResourceMapParcelforce = Resource.Drawable.iconParcelforcePin;
        public static readonly int ResourceMapParcelforceSelected = Resource.Drawable.iconParcelforcePinSelected;
        public static readonly int ResourceMapPostOffice = Resource.Drawable.iconPostofficePin;
        public static readonly int ResourceMapPostOfficeSelected = Resource.Drawable.iconPostofficePinSelected;
        public static readonly int ResourceMapDeliveryOffice = Resource.Drawable.iconDeliveryOfficePin;
        public static readonly int ResourceMapDeliveryOfficeSelected = Resource.Drawable.iconDeliveryOfficePinSelected;
        public static readonly int ResourceCollectPlus = Resource.Drawable.iconCollectPlusPin;
        public static readonly int ResourceCollectPlusSelected = Resource.Drawable.iconCollectPlusPinSelected;
        #endregion

        public static readonly int SelveTorRedHueColor = 357;
        public static readonly int SelveTorGreenHueColor = 96;

        /// <summary>
        /// Leaves the offset callback and start location unset, so the map opens on the central
        /// London coordinate.
        /// </summary>
        public ServicesNearYouMapFragment()
        {
        }

        public ServicesNearYouMapFragment(IServicesNearYouOffset iServicesNearYouOffset, OfficeLocation startOfficeLocation)
        {
            this.iServicesNearYouOffset = iServicesNearYouOffset;
            this.startOfficeLocation = startOfficeLocation;
        }

        /// <summary>
        /// A handler on the main looper makes the delayed EnableMapMove run on the UI thread.
        /// GetMapAsync returns at once and OnMapReady runs later, so mMap stays null until then and
        /// every public method checks for that. Failures are reported, and the base map view is
        /// still returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                locationManagerHelper = new LocationManagerHelper(Activity);
                var looper = Looper.MainLooper;

                if (looper != null)
                {
                    moveMapHandler = new Handler(looper);
                }

                GetMapAsync(this);
            }
            catch (Exception e)
            {
                SentryAnalyticsHelper.TrackException(GetType(), e);
            }

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Setting both to zero makes the next OnCameraIdle only record a new baseline instead of
        /// comparing against an old zoom level.
        /// </summary>
        public void ResetZoomValues()
        {
            currentZoom = 0.0f;
            lastZoom = 0.0f;
        }

        /// <summary>
        /// MaxZoomLevel is a float, so no rounding happens: a maximum of 21 gives 10.5 + 5.25 =
        /// 15.75.
        /// </summary>
        private void GetDefaultZoomValue(){
            if (mMap != null)
            {
                float mapTotalZoommValue = mMap.MaxZoomLevel / 2;
                defaultZoomValue = mapTotalZoommValue + mMap.MaxZoomLevel / 4;
            }
        }

        /// <summary>
        /// The pin type comes from the OfficeLocation stored in the marker's Tag, so a marker
        /// without that Tag data keeps its current icon. Each type has a normal and a selected
        /// drawable. Priority postboxes share the postbox pins.
        /// </summary>
        private void SetMarkerIcon(Marker marker, bool isSelected)
        {
            if (mMap != null && marker != null)
            {
                var officeLocation = (marker.Tag as ServicesNearYouInfoWindowData)?.OfficeLocation;
                if (officeLocation == null)
                {
                    return;
                }

                BitmapDescriptor resourceIconId;

                // Postboxs
                if (ServicesNearYouHelper.IsPostbox(officeLocation.Type) || ServicesNearYouHelper.IsPostboxPriority(officeLocation.Type))
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceMapPostboxSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceMapPostbox);
                }
                // Parcelboxs
                else if (ServicesNearYouHelper.IsParcelPostbox(officeLocation.Type))
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceMapParcelLockerbankSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceMapLockerbank);
                }
                // Post office
                else if (officeLocation.Type == "PO")
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceMapPostOfficeSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceMapPostOffice);
                }
                // Parcelforce
                else if (officeLocation.Type == "PFWD")
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceMapParcelforceSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceMapParcelforce);
                }
                // Delivery office
                else if (officeLocation.Type == "DO")
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceMapDeliveryOfficeSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceMapDeliveryOffice);
                }
                // Collect+
                else if (officeLocation.Type == "CP")
                {
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.FromResource(ResourceCollectPlusSelected)
                    : BitmapDescriptorFactory.FromResource(ResourceCollectPlus);
                }
                // Map List
                else if (officeLocation.Type == "MP" && ImageviewHelper.ImageExists(ServicesNearYouCompetitionManager.CurrentCompetitionMapImage, out var resourceId) && resourceId != null)
                {
                    resourceIconId = BitmapDescriptorFactory.FromResource(resourceId.Value);
                }
                else // Default
                {
                    // Any type not matched above gets the stock marker tinted with the green hue
                    // when selected and the red hue otherwise.
                    resourceIconId = isSelected
                    ? BitmapDescriptorFactory.DefaultMarker(SelveTorGreenHueColor)
                    : BitmapDescriptorFactory.DefaultMarker(SelveTorRedHueColor);
                }

                marker.SetIcon(resourceIconId);
            }
        }

        /// <summary>
        /// Returns [latitude, longitude] of the camera target, or a one-element array holding 0
        /// when the map or camera position is unavailable. Callers can tell the two cases apart by
        /// the array length.
        /// </summary>
        public double[] GetLatLngFromMapCenter()
        {
            if (mMap != null && mMap.CameraPosition != null && mMap.CameraPosition.Target != null)
            {
                return new double[] { mMap.CameraPosition.Target.Latitude, mMap.CameraPosition.Target.Longitude };
            }
            return new double[1];
        }

        public void ClearMapMarkers()
        {
            mMap?.Clear();
        }

        /// <summary>
        /// Replaces all pins with the given locations. Each location that has coordinates gets a
        /// marker and widens the bounds. When updateMapList is true, the camera then centres on a
        /// single location or fits all of them. canMoveMap is restored immediately when the camera
        /// is not moved, or after the delay when it is, so the redraw itself never counts as a user
        /// move.
        /// </summary>
        public void UpdateMap(ServicesNearYouModel filteredModel, bool updateMapList, bool showInfoWindow = false)
        {
            var contentDescription = string.Empty;
            if (mMap != null && filteredModel != null)
            {
                // Cancels any pending EnableMapMove from an earlier move, so the flag cannot be
                // switched back on in the middle of this redraw.
                moveMapHandler?.RemoveCallbacks(EnableMapMove);
                canMoveMap = false;
                ClearMapMarkers();
                var bounds = new LatLngBounds.Builder();
                infoWindowAdapter = new ServicesNearYouInforWindow(Activity);
                mMap.SetInfoWindowAdapter(infoWindowAdapter);

                // Entries that are null or have no LocationDetails are skipped silently. They add
                // no marker, no name to the description and nothing to the bounds.
                foreach(var office in filteredModel.OfficeLocations){
                    if (office != null && office.LocationDetails != null)
                    {
                        var position = new LatLng(office.LocationDetails.Latitude, office.LocationDetails.Longitude);

                        // Add marker
                        var markerOptions = new MarkerOptions();
                        markerOptions.SetPosition(position);

                        var marker = mMap.AddMarker(markerOptions);
                        if (marker != null)
                        {
                            // The Tag must be set before SetMarkerIcon, which reads the location
                            // type from it. The click handlers also read the location from the
                            // same Tag.
                            marker.Tag = CreateCustomInfoWidow(office);
                            marker.Title = "";
                            // Builds one accessibility description listing every shown name, for
                            // example "A, B, ". When nothing is added, the no-locations text is
                            // used instead.
                            contentDescription += $"{office.OfficeDetails?.Name}, ";
                            SetMarkerIcon(marker, false);
                            bounds.Include(marker.Position);
                            if(showInfoWindow){
                                marker.ShowInfoWindow();
                            }
                        }

                    }
                }
				mMap.SetContentDescription(string.IsNullOrEmpty(contentDescription) ? StringResource.no_locations_found : contentDescription);
                if (updateMapList)
                {
                    // This check counts list entries, not placed markers. A lone entry without
                    // coordinates just re-enables user moves and leaves the camera where it is.
                    if (filteredModel?.OfficeLocations?.Count == 1)
                    {
                        var locDetails = filteredModel?.OfficeLocations[0]?.LocationDetails;
                        if (locDetails != null)
                        {
                            // A single location is centred at the default zoom rather than fitted
                            // with bounds around one point.
                            MoveMapCamera(new LatLng(locDetails.Latitude, locDetails.Longitude));
                        }
                        else
                        {
                            canMoveMap = true;
                        }
                    }
                    else if (filteredModel.OfficeLocations?.Count > 0)
                    {
                        // MoveCamera jumps with no animation. The idle callback still arrives
                        // afterwards, which is why canMoveMap is only restored after
                        // animationDelay.
                        CameraUpdate movement = CameraUpdateFactory.NewLatLngBounds(bounds.Build(), boundsPadding);
                        mMap.MoveCamera(movement);
                        moveMapHandler?.PostDelayed(EnableMapMove, animationDelay);
                    }
                    else
                    {
                        canMoveMap = true;
                    }
                }
                else
                {
                    canMoveMap = true;
                }
            }
        }

        /// <summary>
        /// Shows the blue dot and the my-location button only when the location providers are on
        /// and either the fine or the coarse location permission is granted. Otherwise the map is
        /// left unchanged, and the method can be called again later, for example after permission
        /// is given.
        /// </summary>
        public void EnableMyLocation()
        {
            if (mMap != null && locationManagerHelper != null && Activity != null && locationManagerHelper.IsProvidersEnabled())
            {
                // Check if we were granted location permissions
                if (PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessFineLocation) ||
                    PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessCoarseLocation))
                {
                    if (mMap.UiSettings != null)
                    {
                        mMap.UiSettings.MyLocationButtonEnabled = true;
                    }
                    mMap.MyLocationEnabled = true;
                    GoogleMapHelper.MoveGoogleMaButtonToBottomRight(Activity, View);
                }
            }
        }

        /// <summary>
        /// Zooms first and then recentres, both instantly, so the point ends up centred at the
        /// default zoom. OnCameraIdle ignores both moves until EnableMapMove runs 600 ms later.
        /// </summary>
        public void MoveMapCamera(LatLng latLngPosition)
        {
            if (mMap != null)
            {
                moveMapHandler?.RemoveCallbacks(EnableMapMove);
                canMoveMap = false;
                CameraUpdate zoomValue = CameraUpdateFactory.ZoomTo(defaultZoomValue);
                CameraUpdate movement = CameraUpdateFactory.NewLatLng(latLngPosition);
                mMap.MoveCamera(zoomValue);
                mMap.MoveCamera(movement);
                moveMapHandler?.PostDelayed(EnableMapMove, animationDelay);
            }
        }

        /// <summary>
        /// Runs from the handler after a programmatic move. It takes the settled zoom as the new
        /// baseline, so the programmatic zoom is never counted as a user zoom-out.
        /// </summary>
        private void EnableMapMove()
        {
            lastZoom = mMap.CameraPosition.Zoom;
            canMoveMap = true;
        }

        #region Custom info Window

        /// <summary>
        /// Packs everything the info window shows into the object stored as the marker Tag. The
        /// image uses the list icons rather than the map pins, and only postbox, lockerbank,
        /// Parcelforce, post office, delivery office and Collect+ types get one. Other types,
        /// including priority postboxes, leave ImageDrawableInt null. Distance is formatted only
        /// when location details exist.
        /// </summary>
        private ServicesNearYouInfoWindowData CreateCustomInfoWidow(OfficeLocation office)
        {
            var data = new ServicesNearYouInfoWindowData
            {
                Title = office?.OfficeDetails?.Name
            };
            int? imageDrawable = null;
            if (ServicesNearYouHelper.IsPostbox(office?.Type))
            {
                imageDrawable = ServicesNearYouAdapter.ResourcePostbox;
            }
            else if (ServicesNearYouHelper.IsParcelPostbox(office?.Type))
            {
                imageDrawable = ServicesNearYouAdapter.ResourceLockerbank;
            }
            else if (office?.Type == "PFWD")
            {
                imageDrawable = ServicesNearYouAdapter.ResourceParcelforce;
            }
            else if (office?.Type == "PO")
            {
                imageDrawable = ServicesNearYouAdapter.ResourcePostOffice;
            }
            else if (office?.Type == "DO")
            {
                imageDrawable = ServicesNearYouAdapter.ResourceDeliveryOffice;
            }
            else if (office?.Type == "CP")
            {
                imageDrawable = ServicesNearYouAdapter.ResourceCollectPlus;
            }

            data.ImageDrawableInt = imageDrawable;

            // One helper call supplies the opening message, the time and the category that decides
            // the colour of the opening text.
            var openingMessage = ServicesNearYouHelper.GetOpeningMessageAndTime(office);
            data.OpenTitle = openingMessage.message;
            data.OpeningColor = ServicesNearYouAdapter.GetOpeningColor(openingMessage.locationType);
            data.Time = openingMessage.time;
            data.CollectionTimeCovidMessage = openingMessage.CollectionTimeCovidMessage;

            if (office != null && office.LocationDetails != null)
            {
                data.Distance = ServicesNearYouHelper.GetDistanceFormatted(office.LocationDetails.Distance);
            }

            data.OfficeLocation = office;
            return data;
        }

        #endregion

        #region IOnMapReadyCallback implementation

        /// <summary>
        /// The default zoom has to be computed before MoveMapCamera runs here, because
        /// MoveMapCamera zooms to defaultZoomValue. With a start location, the camera is moved to
        /// it directly. UpdateMap then redraws that one location with its info window open and
        /// centres on it again. Without a start location, the map opens on the central London
        /// coordinate.
        /// </summary>
        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            mMap = googleMap;
            if (mMap != null)
            {
                mMap.MapType = GoogleMap.MapTypeNormal;
                mMap.UiSettings.MapToolbarEnabled = false;
                mMap.SetOnInfoWindowClickListener(this);
                mMap.SetOnMarkerClickListener(this);
                mMap.SetOnMapClickListener(this);
                mMap.SetOnCameraIdleListener(this);
            }

            GetDefaultZoomValue();
            EnableMyLocation();

            if (startOfficeLocation != null)
            {
                if (startOfficeLocation.LocationDetails != null)
                {
                    MoveMapCamera(new LatLng(startOfficeLocation.LocationDetails.Latitude, startOfficeLocation.LocationDetails.Longitude));
                }

                var resModel = new ServicesNearYouModel
                {
                    OfficeLocations = new System.Collections.Generic.List<OfficeLocation>
                    {
                        startOfficeLocation
                    }
                };

                UpdateMap(resModel, true, true);
            }
            else
            {
                MoveMapCamera(CentreLondonCoord);
            }
        }
        #endregion
        #region IOnCameraIdleListener implementation

        /// <summary>
        /// Reacts only to camera moves made by the user. Every such move lets the host screen offer
        /// a search of the visible area. A zoom-out of more than 0.01 levels below the baseline
        /// widens the result offset by one per 0.05 levels, plus one. Zooming in leaves the
        /// baseline unchanged.
        /// </summary>
        void GoogleMap.IOnCameraIdleListener.OnCameraIdle()
        {
            if (!canMoveMap)
            {
                return;
            }

            var parentActivity = Activity as ServicesNearYouActivity;
            if (parentActivity != null)
            {
                parentActivity.SetMapSearchThisArea();
            }

            if (lastZoom == 0)
            {
                lastZoom = mMap.CameraPosition.Zoom;
            }
            else
            {
                currentZoom = mMap.CameraPosition.Zoom;
                var diffZoom = lastZoom - currentZoom;
                var threshold = 0.01f;

                // Example: a baseline of 15 and a current zoom of 14 give a difference of 1.0, so
                // (int)(1.0 / 0.05) + 1 = 21. A difference of 0.03 is at most 0.05, so the offset
                // grows by 1.
                if (currentZoom < lastZoom && diffZoom > threshold)
                {
                    double maxZoomDifference = 0.05;
                    if (diffZoom <= maxZoomDifference)
                    {
                        iServicesNearYouOffset.IncreaseOffset(1);
                    }
                    else
                    {
                        var increaseOffset = (int)(diffZoom / maxZoomDifference);
                        iServicesNearYouOffset.IncreaseOffset(increaseOffset + 1);
                    }
                    // The baseline moves only after a counted zoom-out. Several small zoom-outs
                    // below the threshold therefore add up until together they exceed it.
                    lastZoom = currentZoom;
                }
            }
        }
        #endregion

        #region IOnInfoWindowClickListener implementation

        /// <summary>
        /// Postbox taps, including parcel and priority postboxes, and case-insensitive "PO" taps
        /// are tracked as analytics events. Every tap with valid Tag data then opens the result
        /// screen, passing the location as JSON in the "officeIntentString" extra.
        /// </summary>
        void GoogleMap.IOnInfoWindowClickListener.OnInfoWindowClick(Marker marker)
        {
            if (marker.Tag != null)
            {
                var infoWindowData = marker.Tag as ServicesNearYouInfoWindowData;

                if (infoWindowData != null)
                {
                    if (ServicesNearYouHelper.IsPostbox(infoWindowData.OfficeLocation?.Type) || ServicesNearYouHelper.IsParcelPostbox(infoWindowData.OfficeLocation?.Type) || ServicesNearYouHelper.IsPostboxPriority(infoWindowData.OfficeLocation?.Type))
                    {
                       //Tealium on selecting Postbox
                       TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ServicesNearYouPostboxLocation.ClickEvent);                       
                    }
                    else if (string.Equals(infoWindowData?.OfficeLocation?.Type, "PO", StringComparison.OrdinalIgnoreCase))
                    {
                        //Tealium on selecting Post Office
                        TealiumHelper.TrackEvent(Activity?.Application, TealiumViewType.ServicesNearYouPostOfficePopup.ClickEvent);                        
                    }

                    
                    Intent intent = new Intent(Activity, typeof(ServicesNearYouResultActivity));
                    intent.PutExtra("officeIntentString", JsonHelper.Serialize(infoWindowData.OfficeLocation));
                    TransitionHelper.StartActivity(Activity, intent, ((BaseActivity)Activity).thisViewType, TransitionAnimationType.None);
                }
            }
        }

        #endregion
        #region IOnMarkerClickListener implementation

        /// <summary>
        /// Returning true consumes the tap, so the map's own default centring and info-window
        /// handling do not run; this method does both itself.
        /// </summary>
        bool GoogleMap.IOnMarkerClickListener.OnMarkerClick(Marker marker)
        {
            if (mMap == null)
                return false;

            moveMapHandler?.RemoveCallbacks(EnableMapMove);

           // The camera animation below would otherwise reach OnCameraIdle as if the user had
           // moved the map.
           canMoveMap = false; 

            var accessibilityManager = (AccessibilityManager)this.Context.GetSystemService(Context.AccessibilityService);

            // The previous pin is reset before selectedMarker is replaced, so only one pin at a
            // time shows the selected icon.
            SetMarkerIcon(selectedMarker, false);
            selectedMarker = marker;
            // With an accessibility service such as TalkBack enabled, a tap opens the result
            // screen straight away and the pin keeps its normal icon. Without one, the pin
            // switches to its selected icon.
            if (accessibilityManager.IsEnabled) //Talk back
            {
                if (marker.Tag != null)
                {
                    var infoWindowData = marker.Tag as ServicesNearYouInfoWindowData;

                    if (infoWindowData != null)
                    {
                        Intent intent = new Intent(Activity, typeof(ServicesNearYouResultActivity));
                        intent.PutExtra("officeIntentString", JsonHelper.Serialize(infoWindowData.OfficeLocation));
                        TransitionHelper.StartActivity(Activity, intent, ((BaseActivity)Activity).thisViewType, TransitionAnimationType.None);
                    }
                }
            }
            else  //No Talk back
            {
                SetMarkerIcon(selectedMarker, true);
            }
           
            // The marker's screen position is shifted up by the info window offset and turned back
            // into coordinates. Centring on that point puts the marker below the centre of the
            // screen, which leaves room for its info window above it.
            var point = mMap.Projection?.ToScreenLocation(marker.Position);
            point.Y -= ServicesNearYouInforWindow.DefaultInfoWindowOffset;

            var latLng = mMap.Projection?.FromScreenLocation(point);

            // The animation takes 300 ms, half of animationDelay, so it has finished before
            // EnableMapMove re-enables user moves at 600 ms.
            mMap.AnimateCamera(CameraUpdateFactory.NewLatLng(latLng), animationDelay/2, null);
            marker?.ShowInfoWindow();
            moveMapHandler?.PostDelayed(EnableMapMove, animationDelay);

            return true;
        }

        #endregion

        #region IOnMapClickListener implementation

        /// <summary>
        /// Tapping empty map resets the selected pin's icon and clears focus on the host screen.
        /// selectedMarker still points to that marker, so the next marker tap resets it again with
        /// no visible effect.
        /// </summary>
        void GoogleMap.IOnMapClickListener.OnMapClick(LatLng point)
        {
            SetMarkerIcon(selectedMarker, false);
            var parentActivity = Activity as ServicesNearYouActivity;
            if (parentActivity != null)
            {
                parentActivity.ClearFocus();
            }
        }

        #endregion
    }
}
