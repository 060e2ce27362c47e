/*
 * Carries a list of address rows through LiveData; the list is stored as given, not copied, so
 * later changes to it show through.
 */
using System.Collections.Generic;
using Library.SelveTor.Shared.Registration;

namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// The rows an address search found.
    /// </summary>
    public class MultipleAddressesLiveData : Java.Lang.Object
    {
        public List<AddressListItemModel> Addresses { get; }

        public MultipleAddressesLiveData(List<AddressListItemModel> addresses)
        {
            Addresses = addresses;
        }
    }
}
