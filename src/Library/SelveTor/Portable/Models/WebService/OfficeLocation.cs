using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// An office of the services near you search: a Post Office ("PO"), a delivery office ("DO")
    /// or another type, with its address and how far it is from the search.
    /// </summary>
    public class OfficeLocation
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public OfficeDetails OfficeDetails { get; set; }

        public OfficeLocationDetails LocationDetails { get; set; }

        public OfficeAddress Address { get; set; }

        /// <summary>One entry per open day ("Monday" ... "Sunday"), times "HH:mm"; a missing day is closed.</summary>
        public List<OfficeOpeningHours> OpeningHours { get; set; }

        /// <summary>Postboxes: the last collection of each day ("HH:mm"); a missing day has none.</summary>
        public List<OfficeCollectionTime> CollectionTimes { get; set; }

        /// <summary>Two offices are the same when their id, or else their type, name and postcode, match.</summary>
        public override bool Equals(object obj)
        {
            if (obj is not OfficeLocation other)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Id) || !string.IsNullOrEmpty(other.Id))
            {
                return Id == other.Id;
            }
            return Type == other.Type && OfficeDetails?.Name == other.OfficeDetails?.Name && OfficeDetails?.Postcode == other.OfficeDetails?.Postcode;
        }

        public override int GetHashCode() => (Id ?? Type + OfficeDetails?.Name + OfficeDetails?.Postcode)?.GetHashCode() ?? 0;
    }

    public class OfficeDetails
    {
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Town { get; set; }
        public string Postcode { get; set; }
    }

    public class OfficeLocationDetails
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>Miles from where the search was made.</summary>
        public double Distance { get; set; }
    }

    public class OfficeAddress
    {
        public OfficePosition Position { get; set; }
    }

    public class OfficePosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class OfficeOpeningHours
    {
        public string Day { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }

    public class OfficeCollectionTime
    {
        public string Day { get; set; }
        public string Time { get; set; }
    }
}
