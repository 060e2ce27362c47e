namespace Library.SelveTor.Portable.Models.MyAccount
{
    /// <summary>
    /// One of the user's addresses as the account API holds it; Country is the display name.
    /// </summary>
    public class UserAddressModel
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string FlatName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsDefault { get; set; }
        public string Type { get; set; }
        public string Dps { get; set; }
        public string DpsFlag { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
