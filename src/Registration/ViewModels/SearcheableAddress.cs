using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Lifecycle;
using Library.SelveTor.Portable.Models.AddressSearch;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Registration;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// The state behind an address search screen: the address shown (CurrentAddress), the address
    /// being built (NewAddress) and the one picked from the lookup (SelectedAddress). The screen
    /// observes GetAddressData (search rows, call status, a picked address, requests to validate)
    /// and its host observes GetNewAddressDetails (the address to save).
    /// </summary>
    public class SearcheableAddress
    {
        private readonly MutableLiveData addressData = new MutableLiveData();
        private readonly MutableLiveData newAddressData = new MutableLiveData();
        private int searchNumber;
        private bool isFormValid;

        public string ConfirmationButtonText { get; private set; }
        public AddressDetails CurrentAddress { get; private set; }
        public AddressDetails NewAddress { get; private set; } = new AddressDetails();
        public AddressDetails SelectedAddress { get; private set; }
        public bool WasPickerUsed { get; private set; }

        public LiveData GetAddressData() => addressData;

        public LiveData GetNewAddressDetails() => newAddressData;

        public void SetConfirmationButtonText(string text) => ConfirmationButtonText = text;

        /// <summary>
        /// Starts editing an address: the new address begins as a copy of it, and any payload left
        /// from an earlier screen is dropped.
        /// </summary>
        public void SetPrimaryAddress(AddressDetails address)
        {
            CurrentAddress = address;
            NewAddress = address?.Copy() ?? new AddressDetails();
            SelectedAddress = null;
            WasPickerUsed = false;
            addressData.SetValue(null);
        }

        public void SetFlatName(string value) => NewAddress.FlatName = value;
        public void SetNewPropertyName(string value) => NewAddress.PropertyName = value;
        public void SetPropertyNumber(string value) => NewAddress.PropertyNumber = value;
        public void SetStreet(string value) => NewAddress.Street = value;
        public void SetCity(string value) => NewAddress.City = value;
        public void SetCounty(string value) => NewAddress.County = value;
        public void SetPostCode(string value) => NewAddress.PostCode = value;
        public void SetCountry(string value) => NewAddress.Country = value;
        public void SetDisplayName(string value) => NewAddress.DisplayName = value;
        public void SetFormValid(bool isValid) => isFormValid = isValid;

        public void SetNewAddressDpsFields(string dps, string dpsFlag, double latitude, double longitude)
        {
            NewAddress.Dps = dps;
            NewAddress.DpsFlag = dpsFlag;
            NewAddress.Latitude = latitude;
            NewAddress.Longitude = longitude;
        }

        /// <summary>
        /// Searches from three characters. Only the latest search publishes its rows, so answers
        /// that arrive out of order cannot replace newer ones.
        /// </summary>
        public async Task SearchTextChangedAsync(string text)
        {
            int number = ++searchNumber;
            var response = await FindAsync(text, null);
            if (number == searchNumber)
            {
                Publish(response);
            }
        }

        /// <summary>
        /// A grouped row lists the addresses inside it; an address row is retrieved in full and
        /// published as the picked address.
        /// </summary>
        public async Task SingleSelectedAsync(AddressListItemModel item)
        {
            if (item == null)
            {
                return;
            }
            if (item.IsGrouped)
            {
                ++searchNumber;
                Publish(await FindAsync(null, item.Id));
                return;
            }
            addressData.SetValue(new ApiStatusLiveData(ApiCallStatus.Ongoing));
            var response = await Service().RetrieveAsync(item.Id);
            addressData.SetValue(new ApiStatusLiveData(response.IsSuccess ? ApiCallStatus.Success : ApiCallStatus.Failed));
            var found = response.ResponseBody?.Items?.FirstOrDefault();
            if (found == null)
            {
                return;
            }
            SelectedAddress = new AddressDetails
            {
                FlatName = found.FlatName,
                PropertyName = found.PropertyName,
                PropertyNumber = found.PropertyNumber,
                Street = found.Street,
                City = found.City,
                County = found.County,
                PostCode = found.PostCode,
                Country = found.Country,
                Dps = found.Dps,
                DpsFlag = found.DpsFlag,
                Latitude = found.Latitude,
                Longitude = found.Longitude
            };
            WasPickerUsed = true;
            addressData.SetValue(SelectedAddress.Copy());
        }

        /// <summary>
        /// Asks the screen to validate the form; when it is valid and a caller wants to hear about
        /// postcodes we do not deliver to, the postcode is checked first. A valid address is then
        /// published for saving.
        /// </summary>
        public async void OnTrySave(Action unservicedPostcode = null)
        {
            try
            {
                isFormValid = false;
                addressData.SetValue(new FormValidationRequestLiveData(triggerValidation: true));
                addressData.SetValue(null);
                if (!isFormValid)
                {
                    return;
                }
                if (unservicedPostcode != null)
                {
                    var serviced = await Service().IsServicedAsync(NewAddress.PostCode);
                    if (serviced.IsSuccess && serviced.ResponseBody?.Serviced == false)
                    {
                        unservicedPostcode();
                        return;
                    }
                }
                newAddressData.SetValue(new NewAddressLiveData(NewAddress));
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(OnTrySave));
            }
        }

        private async Task<ApiResponse<AddressItemsResponse>> FindAsync(string text, string container)
        {
            addressData.SetValue(new ApiStatusLiveData(ApiCallStatus.Ongoing));
            var response = await Service().FindAsync(text, container);
            addressData.SetValue(new ApiStatusLiveData(response.IsSuccess ? ApiCallStatus.Success : ApiCallStatus.Failed));
            return response;
        }

        private void Publish(ApiResponse<AddressItemsResponse> response)
        {
            var rows = response.IsSuccess && response.ResponseBody != null && response.ResponseBody.HasValidAddressResponse()
                ? response.ResponseBody.CreateListItems()
                : new List<AddressListItemModel>();
            addressData.SetValue(new MultipleAddressesLiveData(rows));
        }

        private static AddressSearchService Service() => new AddressSearchService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel());
    }
}
