using System.Collections.Generic;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// Offices found near a postcode or a location, nearest first as the service sends them, with
    /// where the search was made from.
    /// </summary>
    public class ServicesNearYouModel
    {
        public List<OfficeLocation> OfficeLocations { get; set; } = new List<OfficeLocation>();

        /// <summary>The map's name for the same list.</summary>
        public List<OfficeLocation> Offices
        {
            get => OfficeLocations;
            set => OfficeLocations = value;
        }

        public ServicesNearYouSearchType? SearchType { get; set; }

        public OfficePosition CallerLocation { get; set; }

        public float ZoomValue { get; set; }
    }
}
