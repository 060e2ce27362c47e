using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.AddressFind
{
    /// <summary>
    /// The addresses found at a postcode, one row each.
    /// </summary>
    public class AddressFindCaptureModel
    {
        public List<AddressFindCaptureItem> Items { get; set; } = new List<AddressFindCaptureItem>();
    }

    public class AddressFindCaptureItem
    {
        public string Id { get; set; }

        /// <summary>The first line, e.g. "12 High Street".</summary>
        public string Text { get; set; }

        /// <summary>The rest, e.g. "Testford, TE1 1ST".</summary>
        public string Description { get; set; }

        public string GetAddressHeader() => Text;

        public string GetAddressDetails() => Description;
    }

    /// <summary>
    /// One address in full; Label is the whole address, one line per row.
    /// </summary>
    public class AddressModel
    {
        public string Id { get; set; }
        public string BuildingName { get; set; }
        public string BuildingNumber { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Line4 { get; set; }
        public string Line5 { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string AdminAreaName { get; set; }
        public string PostalCode { get; set; }
        public string CountryIso2 { get; set; }
        public string Label { get; set; }
    }
}
