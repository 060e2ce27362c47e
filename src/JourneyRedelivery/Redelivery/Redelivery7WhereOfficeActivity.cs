/*
 * Lists post offices near the redelivery postcode so the user can pick one to collect from, then
 * stores that office in the shared RedeliveryModel and moves on to the check step. Building the
 * view wires up the list, disables Next and starts the office request for
 * RedeliveryModel.Instance.AddressPostcode. The Success callback sorts the offices by distance,
 * keeps the full response and shows only the first InitialPostOfficeOffset entries. View more then
 * shows up to MaxPostOfficeOffset entries from that stored response and hides itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Tealium;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, and AdjustPan pans the
    /// window instead of resizing it.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan)]
    public class Redelivery7WhereOfficeActivity : RedeliveryDetailBaseActivity, INetworkAndHttpClient<ServicesNearYouModel>
    {
        ButtonPrimary button_next;
        ButtonSecondary button_view_more_locations;
        RecyclerView recyclerview;
        RedeliveryPostOfficeAdapter adapter;
        /// <summary>
        /// Holds the full, distance-sorted response from Success, so View more can show further
        /// entries without another request; it is null until Success runs.
        /// </summary>
        ServicesNearYouModel servicesNearYouModel;
        protected override bool DisplayWarningOnNavigateAway => true;
        public override TealiumViewType ViewToTrackOnRender { get => TealiumViewType.Redelivery_PostOfficeAddress; }

        protected override void SetContentView()
        {
            SetContentView(Resource.Layout.redelivery_7_where_you_collect_parcel);

            new CustomToolbar(this,
                          StringResource.book_a_redelivery,
                          null,
                          null,
                          false,
                          null,
                          false);

            this.recyclerview = FindViewById<RecyclerView>(Resource.Id.list_view);
            recyclerview.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter is stored as it is attached, so later selection lookups use the same
            // instance the list shows.
            recyclerview.SetAdapter(adapter = new RedeliveryPostOfficeAdapter(this));

            button_next = FindViewById<ButtonPrimary>(Resource.Id.button_next);
            button_next.Text = StringResource.select_this_location;
            // Next starts disabled because nothing is selected yet; UpdateButtonEnability turns it
            // on once the adapter reports a selection.
            button_next.Enabled = false;
            button_next.Click += ButtonNextClick;

            this.button_view_more_locations = FindViewById<ButtonSecondary>(Resource.Id.button_view_more_locations);
            this.button_view_more_locations.Text = StringResource.view_more_locations;
            this.button_view_more_locations.Click += ButtonViewMoreLocationsClick;

            // The request is not awaited, so view setup finishes first and the list fills later
            // when the response reaches Success.
            StartRequestOffice();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaching the handlers leaves the buttons with no references back to this activity's
            // methods.
            this.button_next.Click -= ButtonNextClick;
            this.button_view_more_locations.Click -= ButtonViewMoreLocationsClick;
        }
        async Task StartRequestOffice()
        {
            await ConnectionManager.StartRequestOffice(RedeliveryModel.Instance.AddressPostcode, false, true);
        }
        public void UpdateButtonEnability()
        {
            // If the adapter is null or has no selection, Next stays disabled.
            var selectOffice = adapter?.GetSelectedOffice();
            button_next.Enabled = selectOffice != null;
        }
        void ButtonNextClick(object sender, System.EventArgs e)
        {
            var selectedOffice = adapter?.GetSelectedOffice();

            if (selectedOffice != null)
            {
                // Each field is copied with ?., so an office without OfficeDetails leaves these
                // fields null instead of throwing. RedeliveryAddress is taken from the model only
                // after the office fields are set.
                RedeliveryModel.Instance.POName = selectedOffice.OfficeDetails?.Name;
                RedeliveryModel.Instance.POAddressLine1 = selectedOffice.OfficeDetails?.Address1;
                RedeliveryModel.Instance.POAddressLine2 = selectedOffice.OfficeDetails?.Address2;
                RedeliveryModel.Instance.POAddressLine3 = selectedOffice.OfficeDetails?.Address3;
                RedeliveryModel.Instance.POAddressTown = selectedOffice.OfficeDetails?.Town;
                RedeliveryModel.Instance.POAddressPostcode = selectedOffice.OfficeDetails?.Postcode;
                RedeliveryModel.Instance.RedeliveryAddress = RedeliveryModel.Instance.GetPostOfficeAddressDisplay();
                RedeliveryModel.Instance.PODistance = selectedOffice.LocationDetails?.Distance;
            }
            else
            {
                TooltipDialog.ShowOkDialog(this, null, "Please select a post office");
            }

            // Opens the check step without a transition animation and passes this screen's view
            // type.
            TransitionHelper.StartActivity<Redelivery8CheckActivity>(this, thisViewType, TransitionAnimationType.None);
        }
        void ButtonViewMoreLocationsClick(object sender, System.EventArgs e)
        {
            TealiumHelper.TrackEvent(this.Application, TealiumViewType.Redelivery_PostOfficeAddress.ViewMoreEvent);
            // Hiding the button means the list can be expanded only once.
            button_view_more_locations.Visibility = ViewStates.Gone;

            // Caps the stored response at MaxPostOfficeOffset. Because the list is sorted by
            // distance, the extra rows are the next nearest offices.
            this.adapter.UpdateTable(RedeliveryHelper.CapOfficeLocationsByOffset(servicesNearYouModel, RedeliveryHelper.MaxPostOfficeOffset), recyclerview);
        }

        void INetworkAndHttpClient<ServicesNearYouModel>.Success(ServicesNearYouModel model)
        {
            // Sorts in place by ascending distance, so every later cap keeps the nearest offices.
            model.OfficeLocations.Sort((x, y) => x.LocationDetails.Distance.CompareTo(y.LocationDetails.Distance));

            servicesNearYouModel = model;

            // When the count is at or below the initial cap, the first page already shows every
            // office, so View more would add nothing and is hidden.
            if (servicesNearYouModel.OfficeLocations.Count <= RedeliveryHelper.InitialPostOfficeOffset)
            {
                button_view_more_locations.Visibility = ViewStates.Gone;
            }

            this.adapter.UpdateTable(RedeliveryHelper.CapOfficeLocationsByOffset(model, RedeliveryHelper.InitialPostOfficeOffset), recyclerview);
        }
        void INetworkAndHttpClient<ServicesNearYouModel>.FailedNetwork(Library.SelveTor.Portable.Tealium.NetworkError model)
        {
            // Shows the error's title and message in an OK dialog; the list stays empty and Next
            // stays disabled.
            TooltipDialog.ShowOkDialog(this, model.Title, model.Message);
        }
    }
}
