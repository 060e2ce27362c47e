using System;
using System.Linq;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Portable.Models.RedeliveryInflight
{
    /// <summary>
    /// A change of delivery in progress: the options of the item, the postcode confirmed, the
    /// option and day chosen and what was submitted for it. The option screens and the thank-you
    /// screen read it; the booking journey resets it when it ends.
    /// </summary>
    public class RedeliveryInflightProgressModel
    {
        public const string DoorstepGroup = "doorstep";
        public const string InflightGroup = "inflight";

        private static RedeliveryInflightProgressModel instance;

        public static RedeliveryInflightProgressModel Instance => instance ??= new RedeliveryInflightProgressModel();

        public RedeliveryInflightOptionsModel OptionsModel { get; private set; }
        public string PostCode { get; private set; }
        public string OptionType { get; private set; }
        public DateTime DeliveryDate { get; private set; }
        public string Email { get; private set; }
        public string AddressLabel { get; private set; }
        public RIOptionsPostOptionDetails OptionsPostDetails { get; private set; }
        public RIOptionsPostAddress OptionsPostAddress { get; private set; }
        public RIOptionsPostSafeplaceDetails SafePlace { get; private set; }
        public InflightOptionDetails LastOption { get; private set; }
        public bool HasPostOffice { get; private set; }
        public bool HasDeliveryOffice { get; private set; }
        public OfficeLocation OfficeLocation { get; private set; }
        public string EstimatedDeliveryWindow { get; private set; }

        /// <summary>The group of the option chosen for the day chosen, or null.</summary>
        private string ChosenGroup => OptionsModel?.MailPieces?.DatewiseOptions?
            .Where(x => x.OptDt.Date == DeliveryDate.Date)
            .SelectMany(x => x.Option ?? new())
            .FirstOrDefault(x => x.OptionType == OptionType)?.OptionGroup;

        /// <summary>An item we tried to deliver: its options book a redelivery.</summary>
        public bool IsRedeliveryOrAdvancedDeliveryGroup => string.Equals(ChosenGroup, DoorstepGroup, StringComparison.OrdinalIgnoreCase);

        /// <summary>An item still on its way: its options change the delivery.</summary>
        public bool IsInflightGroup => string.Equals(ChosenGroup, InflightGroup, StringComparison.OrdinalIgnoreCase);

        public void Reset() => instance = new RedeliveryInflightProgressModel();

        public void SetOptionsModel(RedeliveryInflightOptionsModel model) => OptionsModel = model;
        public void SetPostCode(string postCode) => PostCode = postCode;
        public void SetOptionType(string optionType) => OptionType = optionType;
        public void SetDeliveryDate(DateTime deliveryDate) => DeliveryDate = deliveryDate;
        public void SetEmail(string email) => Email = email;
        public void SetAddressLabel(string addressLabel) => AddressLabel = addressLabel;
        public void SetOptionsPostDetails(RIOptionsPostOptionDetails details) => OptionsPostDetails = details;
        public void SetOptionsPostAddress(RIOptionsPostAddress address) => OptionsPostAddress = address;
        public void SetSafePlace(RIOptionsPostSafeplaceDetails safePlace) => SafePlace = safePlace;
        public void SetLastOption(InflightOptionDetails lastOption) => LastOption = lastOption;
        public void SetHasPostOffice(bool hasPostOffice) => HasPostOffice = hasPostOffice;
        public void SetHasDeliveryOffice(bool hasDeliveryOffice) => HasDeliveryOffice = hasDeliveryOffice;
        public void SetOfficeLocation(OfficeLocation officeLocation) => OfficeLocation = officeLocation;
        public void SetEstimatedDeliveryWindow(string window) => EstimatedDeliveryWindow = window;
    }
}
