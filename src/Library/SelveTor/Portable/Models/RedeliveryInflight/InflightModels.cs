using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.SelveTor.Portable.Models.RedeliveryInflight
{
    /// <summary>
    /// An item with its delivery options: the original address and notification emails, the
    /// options of each day, the names of the option types, the safe places offered and the
    /// option last asked for, if any.
    /// </summary>
    public class InflightMailPieces
    {
        public string MailPieceId { get; set; }
        public InflightDetails Details { get; set; }
        public List<InflightDatewiseOptions> DatewiseOptions { get; set; }
        public List<InflightTypes> OptionTypes { get; set; }
        public List<InflightSafeplaceDetails> SafePlaceDetails { get; set; }
        public InflightLastOptionRequest LastOptionRequest { get; set; }
    }

    public class InflightDetails
    {
        public InflightAddress OriginalAddress { get; set; }
        public string OriginalNotificationEmail { get; set; }
        public string UpdatedNotificationEmail { get; set; }
    }

    public class InflightAddress
    {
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

        /// <summary>One line, e.g. "Rose Court, 12 High Street, Testford, TE1 1ST".</summary>
        public string GetAddressFormatted()
        {
            var street = string.Join(" ", new[] { BuildingNumber, AddressLine1 }.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
            return string.Join(", ", new[] { BuildingName, street, AddressLine2, AddressLine3, AddressLine4, AddressLine5, PostTown, Postcode }
                .Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }
    }

    /// <summary>
    /// The options offered for one day.
    /// </summary>
    public class InflightDatewiseOptions
    {
        public DateTime OptDt { get; set; }
        public List<InflightOption> Option { get; set; }
    }

    public class InflightOption
    {
        public string OptionType { get; set; }

        /// <summary>"doorstep" for an item we tried to deliver, "inflight" for one on its way.</summary>
        public string OptionGroup { get; set; }
    }

    public class InflightTypes
    {
        public string OptionType { get; set; }
        public string OptionName { get; set; }
    }

    public class InflightSafeplaceDetails
    {
        public string LocationCode { get; set; }
        public string LocationText { get; set; }
    }

    public class InflightLastOptionRequest
    {
        public InflightOptionDetails OptionDetails { get; set; }
        public InflightSafeplaceDetails SafePlaceDetails { get; set; }
        public InflightAddress Address { get; set; }
    }

    public class InflightOptionDetails
    {
        public string OptionType { get; set; }
        public DateTime? RequestedActionDateTime { get; set; }
    }
}
