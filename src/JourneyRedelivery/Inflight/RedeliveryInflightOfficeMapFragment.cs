/*
 * Shows office locations as Google Map markers for the in-flight redelivery screen and reports map
 * activity back to the hosting RedeliveryInflightOfficeActivity. OnCreateView registers a
 * permission launcher and requests the map. OnMapReady then stores it in mMap, sets padding, the
 * camera and listeners, and asks for location permission if it is missing. UpdateMapAsync turns
 * each positioned office into a marker. The marker's Tag carries the info-window data and drives
 * its icon, and the camera is framed by search type. The markers list and selectedMarker are
 * shared by the selection, tap and icon methods.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.CardView.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces.Redelivery;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.Models.WebService;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.RecycleView.Helper;
using Console = System.Console;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.JourneyRedelivery.Inflight;

public class RedeliveryInflightOfficeMapFragment : SupportMapFragment, IOnMapReadyCallback, GoogleMap.IOnInfoWindowClickListener, GoogleMap.IOnCameraMoveListener, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnMapClickListener, IActivityResultCallback
{
    /// <summary>
    /// Drawable ids for post offices and delivery offices, each with a highlighted variant used
    /// while its marker is selected.
    /// </summary>
    public static readonly int ResourceMapPostOffice = Resource.Drawable.ic_map_office_outbound_post_office;
    public static readonly int ResourceMapPostOfficeSelected = Resource.Drawable.ic_map_office_outbound_post_office_selected;

    public static readonly int ResourceMapDeliveryOffice = Resource.Drawable.ic_map_office_delivery_office;
    public static readonly int ResourceMapDeliveryOfficeSelected = Resource.Drawable.ic_map_office_delivery_office_selected;

    /// <summary>
    /// Hue values in degrees for the default pin, used for offices of any other type: red when
    /// unselected, green when selected.
    /// </summary>
    public static readonly int SelveTorRedHueColor = 357;
    public static readonly int SelveTorGreenHueColor = 96;
    /// <summary>
    /// Every marker added by UpdateMapAsync, in order; SetSelectedMarker and GetSelectedMarker
    /// search it.
    /// </summary>
    private List<Marker> markers = [];

    /// <summary>
    /// Used as the initial camera target in OnMapReady and as the fallback when no marker could be
    /// placed, always at londonZoom.
    /// </summary>
    private LatLng centreLondonCoord = new LatLng(51.499615, -0.129765);
    private readonly int boundsPadding = 140;
    private readonly int londonZoom = 12;
    private readonly int singleMarkerZoom = 16;

    /// <summary>
    /// Null until OnMapReady runs, which is why most uses go through the null-conditional operator.
    /// </summary>
    private GoogleMap mMap;

    public IRedeliveryOffset iRedeliveryOffset;

    /// <summary>
    /// The marker last tapped; OnMarkerClick un-highlights it before highlighting the new one, and
    /// OnMapClick un-highlights it.
    /// </summary>
    private Marker selectedMarker;

    private ActivityResultLauncher activityResultLauncher;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // The callback is this fragment, so the permission outcome arrives in OnActivityResult.
        activityResultLauncher = RegisterForActivityResult(new AndroidX.Activity.Result.Contract.ActivityResultContracts.RequestMultiplePermissions(), this);
        // OnMapReady is invoked asynchronously once the map exists, so mMap is not set when
        // OnCreateView returns.
        GetMapAsync(this);
        return base.OnCreateView(inflater, container, savedInstanceState);
    }

    /// <summary>
    /// Only called once both location permissions are granted, since enabling the my-location layer
    /// requires them.
    /// </summary>
    private void EnableMyLocationButton()
    {
        if (mMap != null)
        {
            mMap.UiSettings.MyLocationButtonEnabled = true;
            mMap.MyLocationEnabled = true;
            GoogleMapHelper.MoveGoogleMaButtonToBottomRight(Activity, View, true);
        }
    }

    /// <summary>
    /// No-op when the map is not ready, the marker is null (as on the first tap, when
    /// selectedMarker is still unset), the Tag is not info-window data, or it has no office.
    /// </summary>
    private void SetMarkerIcon(Marker marker, bool isSelected)
    {
        if (mMap != null && marker != null)
        {
            var tag = marker.Tag as ServicesNearYouInfoWindowData;
            if (tag != null)
            {
                var officeLocation = tag.OfficeLocation;
                if (officeLocation == null)
                {
                    return;
                }

                BitmapDescriptor icon;

                if (officeLocation.Type == RedeliveryInflightOfficeActivity.PostOfficeType)
                {
                    icon = isSelected ? BitmapDescriptorFactory.FromResource(ResourceMapPostOfficeSelected) : BitmapDescriptorFactory.FromResource(ResourceMapPostOffice);
                }
                else if (officeLocation.Type == RedeliveryInflightOfficeActivity.DeliveryOfficeType)
                {
                    icon = isSelected ? BitmapDescriptorFactory.FromResource(ResourceMapDeliveryOfficeSelected) : BitmapDescriptorFactory.FromResource(ResourceMapDeliveryOffice);
                }
                else
                {
                    icon = isSelected ? BitmapDescriptorFactory.DefaultMarker(SelveTorGreenHueColor) : BitmapDescriptorFactory.DefaultMarker(SelveTorRedHueColor);
                }

                marker.SetIcon(icon);
            }
        }
    }

    public void RemoveAllMarkers()
    {
        mMap?.Clear();
    }

    private async Task WaitGoogleMapBeInstantiated()
    {
        await Task.Delay(1000);
    }

    /// <summary>
    /// Markers are built only for offices that have an address position; if mMap is still null
    /// after the delay, every marker is skipped and the London fallback is also a no-op.
    /// </summary>
    public async Task UpdateMapAsync(ServicesNearYouModel model)
    {
        await WaitGoogleMapBeInstantiated();

        // Build throws when no point was included, so with zero offices placed the exception is
        // caught and logged below and the London fallback then applies.
        LatLngBounds.Builder builder = new();

        bool markersAdded = false;

        foreach (var officeLocation in model.Offices)
        {
            if (officeLocation.Address != null && officeLocation.Address.Position != null)
            {
                LatLng coordinate = new LatLng(officeLocation.Address.Position.Latitude, officeLocation.Address.Position.Longitude);

                // With mMap still null this yields a null marker, which is skipped.
                var marker = mMap?.AddMarker(new MarkerOptions()
                    .SetPosition(coordinate));
                if (marker == null)
                {
                    continue;
                }

                var infoWindowData = CreateCustomInfoWidow(officeLocation);

                marker.Tag = infoWindowData;
                // The icon is chosen from the marker's Tag, so it is set after the Tag is assigned.
                SetMarkerIcon(marker, false);
                // Only markers that actually reached the map are tracked, keeping the list in step
                // with what the user sees.
                markers.Add(marker);

                builder.Include(marker.Position);

                markersAdded = true;
            }
        }

        try
        {
            // Without a search type the camera is left where it is, unless no marker was placed.
            if (model.SearchType.HasValue)
            {
                LatLngBounds bounds = builder.Build();
                if (bounds != null && markersAdded)
                {
                    // A postcode search frames every marker with 140 pixels of padding; any other
                    // search centres on the caller's location at the model's zoom value.
                    if (model.SearchType == ServicesNearYouSearchType.Postcode)
                    {
                        int padding = boundsPadding;
                        mMap?.MoveCamera(CameraUpdateFactory.NewLatLngBounds(bounds, padding));
                    }
                    else
                    {
                        // The Location is only a carrier for the caller's latitude and longitude;
                        // its provider name is never read.
                        Location postCodeLocation = new Location("");
                        postCodeLocation.Latitude = model.CallerLocation.Latitude;
                        postCodeLocation.Longitude = model.CallerLocation.Longitude;

                        mMap?.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(postCodeLocation.Latitude, postCodeLocation.Longitude), model.ZoomValue));
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Console.WriteLine(ex);
        }

        // Also reached when the framing above threw, so the user still sees London at zoom 12
        // instead of an unframed map.
        if (!markersAdded)
        {
            mMap?.MoveCamera(CameraUpdateFactory.NewLatLngZoom(centreLondonCoord, londonZoom));
        }
    }

    /// <summary>
    /// Builds the data stored as the marker Tag; keeping the OfficeLocation lets SetMarkerIcon,
    /// SetSelectedMarker and OnInfoWindowClick recover the office. Offices of other types get a
    /// null image.
    /// </summary>
    private ServicesNearYouInfoWindowData CreateCustomInfoWidow(OfficeLocation office)
    {
        var infoWindow = new ServicesNearYouInfoWindowData();

        infoWindow.Title = office.OfficeDetails.Name;
        
        int? imageResource = null;

        if (office.Type == RedeliveryInflightOfficeActivity.PostOfficeType)
        {
            imageResource = RedeliveryOfficeAdapter.ResourcePostOffice;
        }
        else if (office.Type == RedeliveryInflightOfficeActivity.DeliveryOfficeType)
        {
            imageResource = RedeliveryOfficeAdapter.ResourceDeliveryOffice;
        }

        infoWindow.ImageDrawableInt = imageResource;

        // The helper returns a tuple of message, location type and time; the type is mapped to the
        // colour of the opening text.
        var openingMessage = ServicesNearYouHelper.GetOpeningMessageAndTime(office);

        infoWindow.OpenTitle = openingMessage.message;
        infoWindow.OpeningColor = ServicesNearYouAdapter.GetOpeningColor(openingMessage.locationType);
        infoWindow.Time = openingMessage.time;

        infoWindow.Distance = ServicesNearYouHelper.GetDistanceFormatted(office.LocationDetails.Distance);

        infoWindow.OfficeLocation = office;

        return infoWindow;
    }

    /// <summary>
    /// Pans to the marker without changing zoom; a null marker is ignored.
    /// </summary>
    internal void CenterMarker(Marker marker)
    {
        if (marker != null)
        {
            mMap?.MoveCamera(CameraUpdateFactory.NewLatLng(marker.Position));
        }
    }

    /// <summary>
    /// A null model closes any open info window and restores its icon. Otherwise each marker whose
    /// office Equals the model opens its info window, is highlighted and is panned to, while all
    /// others are un-highlighted. With two matches, the camera ends on the later one.
    /// </summary>
    internal void SetSelectedMarker(OfficeLocation model)
    {
        if (model == null)
        {
            foreach (Marker marker in markers)
            {
                if (marker.IsInfoWindowShown)
                {
                    marker.HideInfoWindow();
                    SetMarkerIcon(marker, false);
                }
            }
        }
        else
        {
            foreach (Marker marker in markers)
            {
                if (marker.Tag != null)
                {
                    var tag = marker.Tag as ServicesNearYouInfoWindowData;
                    if (tag != null)
                    {
                        if (tag.OfficeLocation != null && tag.OfficeLocation.Equals(model))
                        {
                            marker.ShowInfoWindow();
                            SetMarkerIcon(marker, true);
                            mMap?.MoveCamera(CameraUpdateFactory.NewLatLng(marker.Position));
                        }
                        else
                        {
                            SetMarkerIcon(marker, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Selection is read from which info window is open, not from selectedMarker; returns the first
    /// such marker, or null if none is open.
    /// </summary>
    internal Marker GetSelectedMarker()
    {
        Marker selectedMarker = null;

        foreach (Marker marker in markers)
        {
            if (marker.IsInfoWindowShown)
            {
                selectedMarker = marker;
                break;
            }
        }
        return selectedMarker;
    }

    void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
    {
        float marginStartTop = ResourcesHelper.GetDimension(Activity, Resource.Dimension.margin_start_top);
        float searchViewHeight = ResourcesHelper.GetDimension(Activity, Resource.Dimension.search_view_height);
        float toggleHeight = ResourcesHelper.GetDimension(Activity, Resource.Dimension.toggle_height);
        float tooltipHeight = ResourcesHelper.GetDimension(Activity, Resource.Dimension.tooltip_height);

        // Reserves map space for overlays. For example, with a margin of 16, search height 48,
        // toggle 40 and tooltip 56, top is 16 + 144 + 40 = 200 and bottom is 16 + 48 + 56 = 120.
        float topPadding = (marginStartTop + (3 * searchViewHeight) + toggleHeight);
        float bottomPadding = (marginStartTop + searchViewHeight + tooltipHeight);

        googleMap.SetPadding(0, (int)topPadding, 0, (int)bottomPadding);


        if (googleMap != null)
        {
            googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(centreLondonCoord, londonZoom));
        }

        // Assigned only here, so UpdateMapAsync can place markers only after this point.
        mMap = googleMap;

        mMap.MapType = GoogleMap.MapTypeNormal;
        mMap.UiSettings.MapToolbarEnabled = false;

        mMap.SetOnInfoWindowClickListener(this);
        mMap.SetOnCameraMoveListener(this);
        mMap.SetOnMarkerClickListener(this);
        mMap.SetOnMapClickListener(this);

        // Both coarse and fine permission are required; if either is missing, both are requested
        // and the answer is handled in OnActivityResult.
        if(PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessCoarseLocation) && PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessFineLocation))
        {
            EnableMyLocationButton();
        }
        else
        {
            activityResultLauncher.Launch(new string[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation });
        }
    }

    /// <summary>
    /// Re-checks the granted state rather than reading the result object; if either permission is
    /// still missing, a dialog explains why location is needed.
    /// </summary>
    void IActivityResultCallback.OnActivityResult(Java.Lang.Object p0)
    {
        if (PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessCoarseLocation) && PermissionRequestHelper.IsPermissionGranted(Activity, Android.Manifest.Permission.AccessFineLocation))
        {
            EnableMyLocationButton();
        }
        else
        {
            string message = string.Format(StringResource.blank_permission_is_needed_for_blank, StringResource.location, StringResource.getting_your_current_location);
            TooltipDialog.ShowOkDialog(Activity, StringResource.permission_request, message);
        }
    }

    /// <summary>
    /// Fires on every camera movement, passing the current zoom so the activity can react to both
    /// the move and the zoom level.
    /// </summary>
    void GoogleMap.IOnCameraMoveListener.OnCameraMove()
    {
        var parentActivity = Activity as RedeliveryInflightOfficeActivity;
        if (parentActivity != null)
        {
            parentActivity.MapMoved();
            parentActivity.ZoomChanged(mMap.CameraPosition.Zoom);
        }
    }

    /// <summary>
    /// Opens the office detail screen with the office serialised to JSON and a flag marking the
    /// in-flight redelivery entry point.
    /// </summary>
    void GoogleMap.IOnInfoWindowClickListener.OnInfoWindowClick(Marker marker)
    {
        if (marker.Tag != null)
        {
            var tag = marker.Tag as ServicesNearYouInfoWindowData;
            if (tag != null)
            {
                Intent resultIntent = new Intent(Activity, typeof(ServicesNearYouResultActivity));
                resultIntent.PutExtra("officeIntentString", JsonHelper.Serialize(tag.OfficeLocation));
                resultIntent.PutExtra("cameHereFromInflightRedeliveryJourney", true);
                TransitionHelper.StartActivity(Activity, resultIntent, FooterViewType.None);
            }
        }
    }

    /// <summary>
    /// The old selection is un-highlighted before the new one is stored. Returning false keeps the
    /// map's default handling, which opens the info window that GetSelectedMarker relies on.
    /// </summary>
    bool GoogleMap.IOnMarkerClickListener.OnMarkerClick(Marker marker)
    {
        SetMarkerIcon(selectedMarker, false);

        selectedMarker = marker;

        SetMarkerIcon(selectedMarker, true);

        var parentActivity = Activity as RedeliveryInflightOfficeActivity;
        if (parentActivity != null)
        {
            parentActivity.MarkerSelected();
        }

        return false;
    }

    /// <summary>
    /// Only the icon is reset; selectedMarker keeps its reference, so the next marker tap resets it
    /// again harmlessly.
    /// </summary>
    void GoogleMap.IOnMapClickListener.OnMapClick(LatLng point)
    {
        SetMarkerIcon(selectedMarker, false);
        var parentActivity = Activity as RedeliveryInflightOfficeActivity;
        if (parentActivity != null)
        {
            parentActivity.MapTapped();
        }
    }
}
