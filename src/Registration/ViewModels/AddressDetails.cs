using System.Linq;

namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// An address being shown or edited by the address search, with its delivery point.
    /// </summary>
    public class AddressDetails : Java.Lang.Object
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string FlatName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsDefault { get; set; }
        public string Type { get; set; }
        public string Dps { get; set; }
        public string DpsFlag { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// The address lines the user can edit, trimmed, so two addresses that read the same have
        /// the same key (a missing line counts as empty).
        /// </summary>
        public string HashKey() => string.Join("|", new[] { FlatName, PropertyName, PropertyNumber, Street, City, County, PostCode, Country }
            .Select(x => x?.Trim() ?? string.Empty));

        public AddressDetails Copy() => (AddressDetails)MemberwiseClone();
    }
}
