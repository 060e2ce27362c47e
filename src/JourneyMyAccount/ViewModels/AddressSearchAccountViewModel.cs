using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.Model.MyAccount.Response;
using SelveTor.Droid.Registration.ViewModels;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    /// <summary>
    /// The address search of the account's edit address sheet, and the saving of its result.
    /// </summary>
    public class AddressSearchAccountViewModel : MyAccountBaseViewModel, IAdressSearchableViewModelContent
    {
        public SearcheableAddress Content { get; } = new SearcheableAddress();

        /// <summary>
        /// Saves the new address over the current one. addressEdited tells the server the user
        /// changed the lines by hand, so the delivery point no longer applies.
        /// </summary>
        public Task<ApiResponse<UpdateUserAddressResponseModel>> UpdateUserAddressAsync(bool addressEdited)
        {
            var address = Content.NewAddress;
            return myAccountService.UpdateAddressAsync(new UpdateUserAddressRequestModel
            {
                ID = Content.CurrentAddress.ID,
                DisplayName = address.DisplayName,
                FlatName = address.FlatName?.Trim(),
                PropertyName = address.PropertyName?.Trim(),
                PropertyNumber = address.PropertyNumber?.Trim(),
                Street = address.Street?.Trim(),
                City = address.City?.Trim(),
                County = address.County?.Trim(),
                PostCode = address.PostCode?.Trim(),
                Country = address.Country,
                IsPrimary = Content.CurrentAddress.IsPrimary,
                IsDefault = Content.CurrentAddress.IsDefault,
                Type = Content.CurrentAddress.Type,
                Dps = address.Dps,
                DpsFlag = address.DpsFlag,
                Latitude = address.Latitude,
                Longitude = address.Longitude,
                AddressEdited = addressEdited
            });
        }
    }
}
