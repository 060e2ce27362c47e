using System;
using Library.SelveTor.Portable.Models.RedeliveryInflight;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// Whether the delivery of an item can still be changed.
    /// </summary>
    public class RedeliveryInflightOptionsAvailabilityModel
    {
        public InflightAvailabilityMailPieces MailPieces { get; set; }
    }

    public class InflightAvailabilityMailPieces
    {
        public InflightAvailabilityDetails Details { get; set; }
    }

    public class InflightAvailabilityDetails
    {
        public bool IsDeliveryChangeAvailable { get; set; }
    }

    /// <summary>
    /// The options of an item whose delivery can be changed, for the postcode given.
    /// </summary>
    public class RedeliveryInflightOptionsModel
    {
        public InflightMailPieces MailPieces { get; set; }
    }

    /// <summary>
    /// Whether a new address is close enough to the original one (the same postcode area).
    /// </summary>
    public class RedeliveryInflightOptionsNeighbourModel
    {
        public bool Matches { get; set; }
    }

    /// <summary>
    /// The service's acknowledgement of a submitted option; the screens only need to know that it
    /// was accepted.
    /// </summary>
    public class RedeliveryInflightOptionsPostModel
    {
    }

    /// <summary>
    /// A submitted option: the postcode confirmed, the option and its date, the address it goes to
    /// and, for a safe place, where.
    /// </summary>
    public class RIOptionsPostRequest
    {
        public string Postcode { get; set; }
        public RIOptionsPostOptionDetails OptionDetails { get; set; }
        public RIOptionsPostAddress Address { get; set; }
        public RIOptionsPostSafeplaceDetails SafePlaceDetails { get; set; }
    }

    public class RIOptionsPostOptionDetails
    {
        public RIOptionsPostOptionDetails(DateTime requestDateTime, DateTime requestedActionDateTime, string optionType, string notificationEmail)
        {
            RequestDateTime = requestDateTime;
            RequestedActionDateTime = requestedActionDateTime;
            OptionType = optionType;
            NotificationEmail = notificationEmail;
        }

        /// <summary>When the change was asked for.</summary>
        public DateTime RequestDateTime { get; set; }

        /// <summary>The day the option is for.</summary>
        public DateTime RequestedActionDateTime { get; set; }

        public string OptionType { get; set; }
        public string NotificationEmail { get; set; }
    }

    /// <summary>
    /// An address in the shape the options service reads (and gives back as InflightAddress).
    /// </summary>
    public class RIOptionsPostAddress
    {
        public RIOptionsPostAddress(string buildingName, string buildingNumber, string addressLine1, string addressLine2, string addressLine3, string addressLine4, string addressLine5,
            string stateOrProvince, string postTown, string county, string postcode, string country)
        {
            BuildingName = buildingName;
            BuildingNumber = buildingNumber;
            AddressLine1 = addressLine1;
            AddressLine2 = addressLine2;
            AddressLine3 = addressLine3;
            AddressLine4 = addressLine4;
            AddressLine5 = addressLine5;
            StateOrProvince = stateOrProvince;
            PostTown = postTown;
            County = county;
            Postcode = postcode;
            Country = country;
        }

        public string BuildingName { get; set; }
        public string BuildingNumber { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string AddressLine5 { get; set; }
        public string StateOrProvince { get; set; }
        public string PostTown { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
    }

    public class RIOptionsPostSafeplaceDetails
    {
        /// <summary>The customer's instructions.</summary>
        public string AdditionalDetails { get; set; }
        public string LocationCode { get; set; }
        public string LocationText { get; set; }
    }
}
