using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.AddressSearch
{
    /// <summary>
    /// Rows of an address search. A row whose Type lacks "Address" groups several addresses: its
    /// Id is the container to search within.
    /// </summary>
    public class AddressItemsResponse
    {
        public List<AddressItem> Items { get; set; } = new List<AddressItem>();
    }

    public class AddressItem
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The full address behind a search row, with its delivery point.
    /// </summary>
    public class AddressRetrieveResponse
    {
        public List<AddressRetrieveItem> Items { get; set; } = new List<AddressRetrieveItem>();
    }

    public class AddressRetrieveItem
    {
        public string Id { get; set; }
        public string FlatName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string Dps { get; set; }
        public string DpsFlag { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class AddressServicedResponse
    {
        public bool Serviced { get; set; }
    }
}
