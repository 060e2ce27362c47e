/*
 * Searches for locations by typed postcode, by the device's position or by the map's centre, and
 * shows the results on a map fragment and in a list. Every search goes through Search, which
 * records the postcode, coordinates, map-move choice and result count so that UpdateFilter and
 * IncreaseOffset can repeat the last search with new settings. The request reports back through
 * the INetworkAndHttpClient Success and FailedNetwork callbacks. LocationManagerHelper's callbacks
 * start a search only while waitingForLocation is set, and a postcode search or the
 * search-this-area button clears that flag so a late position fix cannot replace their results.
 * The public methods after OnRequestPermissionsResult are called from outside this class.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.LocationServices;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    /// <summary>
    /// The Find tab: locations near a postcode or the device's position on a map and in a list,
    /// with a filter. Opened with FilterModel (a FilterModel as JSON) it searches that postcode
    /// with that filter; opened with FilterSubtitle (from a redelivery) it looks for delivery
    /// offices. Zooming the map out asks for more locations, moving it offers "search this area".
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class ServicesNearYouActivity : BaseActivity, IServicesNearYouOffset, ILocationManager, INetworkAndHttpClient<ServicesNearYouModel>
    {
        /// <summary>
        /// Intent extra keys. FilterModel holds a JSON FilterModel with a postcode and a filter.
        /// FilterSubtitle is a boolean: its mere presence switches the page to delivery offices,
        /// and only the value true also changes the toolbar title.
        /// </summary>
        public const string FilterModel = "services_near_you_filter_model";
        public const string FilterSubtitle = "services_near_you_filter_subtitle";
        /// <summary>
        /// Passed to LocationManagerHelper.StartLocation and matched in OnRequestPermissionsResult,
        /// so only the answer to this page's location request is acted on.
        /// </summary>
        private const int RequestLocationPermission = 500;
        /// <summary>How many of the nearest locations a new search shows, and the most zooming out can show.</summary>
        private const int DefaultOffset = 10, MaxOffset = 50;

        private EditTextPrimary et_postcode;
        private ButtonSecondary button_search_this_area;
        private TextviewPrimary tv_results;
        private ServicesNearYouMapFragment mapFragment;
        private ServicesNearYouAdapter adapter;
        private LocationManagerHelper locationManagerHelper;
        /// <summary>
        /// Replaced whole by UpdateFilter or by the filter in the opening intent. The filter sheet
        /// gets a copy, so edits there leave this object unchanged until a filter is applied.
        /// </summary>
        private ServicesNearYouFilterModel filter = new ServicesNearYouFilterModel();
        /// <summary>
        /// The last search's inputs, which UpdateFilter and IncreaseOffset replay. A postcode
        /// search stores 0,0 as its coordinates, and a location or map search stores a null
        /// postcode.
        /// </summary>
        private string searchPostcode;
        private double searchLatitude, searchLongitude;
        /// <summary>
        /// hasSearched blocks replays until a first search exists. moveMapToResults carries the
        /// caller's choice from Search into Success. waitingForLocation lets only the first
        /// position fix after StartLocation start a search.
        /// </summary>
        private bool hasSearched, moveMapToResults, waitingForLocation;
        /// <summary>
        /// Count of nearest locations to request. Every new search resets it to DefaultOffset, and
        /// IncreaseOffset raises it up to MaxOffset.
        /// </summary>
        private int offset = DefaultOffset;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.ServicesNearYou;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_services_near_you);
            // The key's presence, not its value, selects delivery-office mode. The redelivery
            // toolbar title also needs the value to be true.
            bool fromRedelivery = IntentHelper.ContainsKey(Intent, FilterSubtitle);
            new CustomToolbar(this, fromRedelivery && Intent.GetBooleanExtra(FilterSubtitle, false) ? StringResource.book_a_redelivery : StringResource.find_services_near_you);
            FindViewById<Android.Widget.ImageView>(Resource.Id.iv_left).Visibility = thisViewType == FooterViewType.Find ? ViewStates.Gone : ViewStates.Visible;
            footer = new Footer(this, FooterViewType.Find);

            var tv_subtitle = FindViewById<TextviewPrimary>(Resource.Id.tv_subtitle);
            FontHelper.SetStyle(this, tv_subtitle, fromRedelivery ? StringResource.find_your_nearest_delivery_office : string.Empty, FontSizeType.Font16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            tv_subtitle.Visibility = fromRedelivery ? ViewStates.Visible : ViewStates.Gone;
            // Delivery-office mode presets the location type. A filter carried in the FilterModel
            // extra later replaces the whole filter, this preset included.
            if (fromRedelivery)
            {
                filter.locationType = ServicesNearYouLocationType.DeliveryOffice;
            }

            et_postcode = FindViewById<EditTextPrimary>(Resource.Id.et_postcode);
            et_postcode.Hint = StringResource.postcode;
            et_postcode.EditorAction += (s, e) =>
            {
                // Only the keyboard's search action is consumed and starts a search. Any other
                // editor action stays unhandled.
                e.Handled = e.ActionId == ImeAction.Search;
                if (e.Handled)
                {
                    SearchPostcode();
                }
            };
            var button_search = FindViewById<ButtonPrimary>(Resource.Id.button_search);
            button_search.Text = StringResource.search;
            button_search.Click += (s, e) => SearchPostcode();

            var button_current_location = FindViewById<ButtonSecondary>(Resource.Id.button_current_location);
            button_current_location.Text = StringResource.use_my_location;
            button_current_location.Click += (s, e) =>
            {
                // The analytics event is logged first, then a position is requested. The search
                // itself waits for LocationUpdated.
                TealiumHelper.TrackEvent(Application, TealiumViewType.ServicesNearYou.LocationEvent);
                StartLocation();
            };

            var button_filter = FindViewById<ButtonSecondary>(Resource.Id.button_filter);
            button_filter.Text = StringResource.filters;
            button_filter.Click += (s, e) =>
            {
                var sheet = new ServicesNearYouFilterFragment();
                // The sheet works on a copy. The current filter changes only when the sheet
                // reports back through UpdateFilter.
                sheet.GetFilters(new ServicesNearYouFilterModel(filter));
                sheet.Show(SupportFragmentManager, nameof(ServicesNearYouFilterFragment));
            };

            button_search_this_area = FindViewById<ButtonSecondary>(Resource.Id.button_search_this_area);
            button_search_this_area.Text = StringResource.search_this_area;
            // Hidden until SetMapSearchThisArea shows it, and every Search hides it again.
            button_search_this_area.Visibility = ViewStates.Gone;
            button_search_this_area.Click += (s, e) =>
            {
                var centre = mapFragment.GetLatLngFromMapCenter();
                // The centre is used as latitude then longitude. Any other array length starts no
                // search. The map is not refitted, because the user placed it on this area.
                if (centre.Length == 2)
                {
                    // Ends any pending position wait, so a fix that arrives later does not
                    // overwrite this search.
                    waitingForLocation = false;
                    offset = DefaultOffset;
                    Search(null, centre[0], centre[1], false);
                }
            };

            tv_results = FindViewById<TextviewPrimary>(Resource.Id.tv_results);
            var rv_results = FindViewById<RecyclerView>(Resource.Id.rv_results);
            rv_results.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter is given OpenOffice, which opens the detail page for the tapped
            // location.
            rv_results.SetAdapter(adapter = new ServicesNearYouAdapter(this, OpenOffice));

            mapFragment = new ServicesNearYouMapFragment(this, null);
            // Replace puts this page's map fragment into the container in place of any fragment
            // already held there.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fl_map, mapFragment).Commit();
            locationManagerHelper = new LocationManagerHelper(this);

            // The extra is read once and then removed from the intent, so a later read of this
            // intent finds no filter. A non-blank postcode searches at once with the carried
            // filter, or keeps the current filter when none is carried. Otherwise the page starts
            // from the device's position.
            var filterModel = JsonHelper.Deserialize<FilterModel>(Intent.GetStringExtra(FilterModel));
            IntentHelper.ClearKey(Intent, FilterModel);
            if (!string.IsNullOrWhiteSpace(filterModel?.PostCode))
            {
                filter = filterModel.filter ?? filter;
                et_postcode.Text = filterModel.PostCode;
                SearchPostcode();
            }
            else
            {
                StartLocation();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Location updates stop whenever the page is paused. The null check covers a pause
            // before the helper was created.
            locationManagerHelper?.StopLocation();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Only the first grant result is checked. A grant shows the device's position on the
            // map and restarts location with the same request code. A refusal or an empty result
            // for this request ends the wait and clears the status text.
            if (requestCode == RequestLocationPermission && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                mapFragment.EnableMyLocation();
                locationManagerHelper.StartLocation(RequestLocationPermission);
            }
            else if (requestCode == RequestLocationPermission)
            {
                waitingForLocation = false;
                tv_results.Text = string.Empty;
            }
        }

        /// <summary>The map moved: the user may search where it now is.</summary>
        public void SetMapSearchThisArea()
        {
            button_search_this_area.Visibility = ViewStates.Visible;
        }

        /// <summary>The map was tapped: the postcode field lets go and the keyboard closes.</summary>
        public void ClearFocus()
        {
            et_postcode.ClearFocus();
            KeyboardHelper.DismissKeyboard(this);
        }

        /// <summary>The filter sheet applied a filter: the last search runs again with it.</summary>
        public void UpdateFilter(ServicesNearYouFilterModel model)
        {
            // A null model falls back to a default filter. A replay with a new filter starts again
            // from DefaultOffset and refits the map.
            filter = model ?? new ServicesNearYouFilterModel();
            if (hasSearched)
            {
                offset = DefaultOffset;
                Search(searchPostcode, searchLatitude, searchLongitude, true);
            }
        }

        /// <summary>The map was zoomed out: the last search shows more locations, up to MaxOffset.</summary>
        public void IncreaseOffset(int increase)
        {
            // Example: with an offset of 10 and an increase of 15, the replay asks for 25. From 45
            // it asks for 50, and once at 50 further zoom-outs do nothing. The map stays where the
            // user zoomed.
            if (hasSearched && offset < MaxOffset)
            {
                offset = Math.Min(MaxOffset, offset + increase);
                Search(searchPostcode, searchLatitude, searchLongitude, false);
            }
        }

        private void SearchPostcode()
        {
            ClearFocus();
            // The text is trimmed. An empty or null postcode shows the error box and sends no
            // request.
            string postcode = et_postcode.Text?.Trim();
            if (string.IsNullOrEmpty(postcode))
            {
                ShowCustomTitleErrorMessageBox(StringResource.postcode, StringResource.please_provide_a_valid_postcode_);
                return;
            }
            TealiumHelper.TrackEvent(Application, TealiumViewType.ServicesNearYou.PostcodeSearchEvent);
            waitingForLocation = false;
            offset = DefaultOffset;
            // Coordinates of 0,0 go with a postcode, and these zeros are what later replays send
            // alongside it.
            Search(postcode, 0, 0, true);
        }

        private void StartLocation()
        {
            // The flag is set before the helper starts, so the first LocationUpdated it delivers
            // is accepted.
            waitingForLocation = true;
            locationManagerHelper.StartLocation(RequestLocationPermission);
        }

        /// <summary>moveMap: the map fits the results; otherwise it stays where the user put it.</summary>
        private void Search(string postcode, double latitude, double longitude, bool moveMap)
        {
            // Inputs are stored before the request, so Success reads this search's map choice and
            // replays use this search.
            hasSearched = true;
            searchPostcode = postcode;
            searchLatitude = latitude;
            searchLongitude = longitude;
            moveMapToResults = moveMap;
            button_search_this_area.Visibility = ViewStates.Gone;
            // The request settings use the key held in the key chain under that name. Each search
            // builds a new request object with this page as its callback and discards the returned
            // task, so results come back through Success or FailedNetwork.
            var helperModel = BaseHelper.CreateHttpHelperModel(this, new KeyChainHelper().GetKeyChainValue("Services Near Me").Key);
            _ = new HttpClientRequestServicesNearYou(this, helperModel).StartRequestOffices(postcode, latitude, longitude, filter, offset);
        }

        private void OpenOffice(OfficeLocation office)
        {
            var intent = new Intent(this, typeof(ServicesNearYouResultActivity));
            // ServicesNearYouResultActivity reads this key and deserialises the location from it.
            intent.PutExtra("officeIntentString", JsonHelper.Serialize(office));
            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        void INetworkAndHttpClient<ServicesNearYouModel>.Success(ServicesNearYouModel model)
        {
            // Only searches that refit the map reset the fragment's zoom values. Results from
            // zoom-outs and from search-this-area leave the zoom values as they are.
            if (moveMapToResults)
            {
                mapFragment.ResetZoomValues();
            }
            mapFragment.UpdateMap(model, moveMapToResults);
            adapter.UpdateOffices(model?.OfficeLocations);
            // A null model or null list gives a null count. A null count compared with > 0 is
            // false, so these cases show the no-locations text like an empty list.
            tv_results.Text = model?.OfficeLocations?.Count > 0 ? string.Empty : StringResource.no_locations_found;
        }

        void INetworkAndHttpClient<ServicesNearYouModel>.FailedNetwork(NetworkError model)
        {
            // Network failures leave the map and list unchanged and only show the error's title
            // and message.
            ShowCustomTitleErrorMessageBox(model?.Title, model?.Message);
        }

        void ILocationManager.LocationStarted()
        {
            // This status text stays until Success replaces it or the permission is refused.
            tv_results.Text = StringResource.getting_your_current_location;
        }

        void ILocationManager.LocationUpdated(Location location)
        {
            // Null fixes are ignored. The first fix while waiting stops updates and searches there
            // with the map refitted. Fixes after that do nothing.
            if (waitingForLocation && location != null)
            {
                waitingForLocation = false;
                locationManagerHelper.StopLocation();
                offset = DefaultOffset;
                Search(null, location.Latitude, location.Longitude, true);
            }
        }

        void ILocationManager.LocationDenied(Intent resolveIntent, string title, string message)
        {
            // Ends the wait, so a fix that arrives later starts no search, and shows the given
            // title and message.
            waitingForLocation = false;
            ShowCustomTitleErrorMessageBox(title, message);
        }
    }
}
