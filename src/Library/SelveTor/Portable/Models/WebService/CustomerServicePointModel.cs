using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The customer service point nearest the user's address, in the same shape as an office of
    /// the services near you search.
    /// </summary>
    public class CustomerServicePointModel
    {
        public string Type { get; set; }

        public CustomerServicePointOfficeDetails OfficeDetails { get; set; }

        public CustomerServicePointLocationDetails LocationDetails { get; set; }

        /// <summary>
        /// One entry per open day ("Monday" ... "Sunday"), times "HH:mm"; a missing day is closed.
        /// </summary>
        public List<CustomerServicePointOpeningHours> OpeningHours { get; set; }
    }

    public class CustomerServicePointOfficeDetails
    {
        public string Name { get; set; }

        public string Address1 { get; set; }

        public string Town { get; set; }

        public string Postcode { get; set; }
    }

    public class CustomerServicePointLocationDetails
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Distance { get; set; }
    }

    public class CustomerServicePointOpeningHours
    {
        public string Day { get; set; }

        public string From { get; set; }

        public string To { get; set; }
    }
}
