/*
 * Connects the shared address search to the redelivery booking held in the RedeliveryModel
 * singleton. OnCreate gets the activity-scoped view model of type T, sets the button text, and
 * seeds the primary address from the model unless nearby mode is on. It then subscribes this
 * fragment to newly chosen addresses. OnChanged handles those addresses itself and passes every
 * other live data value to the base search. The nearby flag is read from preferences on every
 * access, so it reflects the setting at the moment an address arrives.
 */
using System.Linq;
using Android.OS;
using AndroidX.Lifecycle;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Redelivery;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// The address search of a redelivery booking. For the address on the card, the address found
    /// becomes the booking's original address and the item step follows; for a nearby address it
    /// becomes the redelivery address and its postcode is checked against the original one (the
    /// host activity hears the answer).
    /// </summary>
    public class RedeliveryAddressSearchFragment<T> : AddressSearchFragment<T>, IObserver where T : IAdressSearchableViewModelContent
    {
        private readonly InflightConnectionManager connectionManager;
        private SearcheableAddress content;

        public RedeliveryAddressSearchFragment(InflightConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        private bool IsNearbyAddress => PreferencesHelper.GetIsNearByAddress(Context);

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is looked up on the activity, not the fragment, so it is shared with
            // anything else on that activity using type T. If the cast fails, content stays null
            // and each later call through content is skipped.
            content = (new ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(T))) as IAdressSearchableViewModelContent)?.Content;
            content?.SetConfirmationButtonText(StringResource.continue_);
            base.OnCreate(savedInstanceState);
            // In nearby mode no primary address is offered. Otherwise the stored original address
            // is offered, or null when none has been chosen yet.
            content?.SetPrimaryAddress(IsNearbyAddress ? null : OriginalAddress());
            // Passing this fragment as the lifecycle owner ties the subscription to the fragment's
            // lifecycle.
            content?.GetNewAddressDetails().Observe(this, this);
        }

        /// <summary>The booking's original address, when one was already chosen.</summary>
        private static AddressDetails OriginalAddress()
        {
            var model = RedeliveryModel.Instance;
            // A blank or whitespace postcode counts as no address, even when the other fields in
            // the model are filled.
            return string.IsNullOrWhiteSpace(model.AddressPostcode) ? null : new AddressDetails
            {
                FlatName = model.AddressFlatName,
                PropertyName = model.AddressPropertyName,
                PropertyNumber = model.AddressPropertyNumber,
                Street = model.AddressStreet,
                City = model.AddressTown,
                County = model.AddressCounty,
                PostCode = model.AddressPostcode
            };
        }

        /// <summary>
        /// The class lists IObserver again, so calls made through that interface, as the live data
        /// makes them, reach this method and not the hidden base one.
        /// </summary>
        public new void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is not NewAddressLiveData newAddress)
            {
                base.OnChanged(p0);
                return;
            }
            var address = newAddress.NewAddress;
            var model = RedeliveryModel.Instance;
            if (IsNearbyAddress)
            {
                // Blank parts are dropped, so there are no stray spaces. Example: number "12" and
                // street "High Street" give "12 High Street"; a missing number gives just "High
                // Street".
                var street = string.Join(" ", new[] { address.PropertyNumber, address.Street }.Where(x => !string.IsNullOrWhiteSpace(x)));
                // Example: flat "Flat 2", no property name, "12 High Street", city "Leeds", empty
                // county and postcode "LS1 1AA" give "Flat 2, 12 High Street, Leeds, LS1 1AA".
                model.RedeliveryAddress = string.Join(", ", new[] { address.FlatName, address.PropertyName, street, address.City, address.County, address.PostCode }.Where(x => !string.IsNullOrWhiteSpace(x)));
                model.NearbyAddressPostcode = address.PostCode;
                // The task is discarded, so this method returns at once and does not navigate. The
                // original postcode sent is whatever the model holds at this moment.
                _ = connectionManager.StartNeighbourOptionRequestAsync(model.AddressPostcode, address.PostCode);
                return;
            }
            // Every field of the found address overwrites the model's original address, nulls
            // included, before the item step opens.
            model.AddressFlatName = address.FlatName;
            model.AddressPropertyName = address.PropertyName;
            model.AddressPropertyNumber = address.PropertyNumber;
            model.AddressStreet = address.Street;
            model.AddressTown = address.City;
            model.AddressCounty = address.County;
            model.AddressPostcode = address.PostCode;
            TransitionHelper.StartActivity<Redelivery4ItemActivity>(RequireActivity(), FooterViewType.None, TransitionAnimationType.None);
        }
    }
}
