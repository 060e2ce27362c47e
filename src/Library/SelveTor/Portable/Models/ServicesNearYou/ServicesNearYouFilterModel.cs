/*
 * Holds the search filter as one location type plus boolean time flags. The copy constructor lets
 * a screen edit a copy, and comparing with a default instance tells whether any filter is chosen.
 */
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.ServicesNearYou
{
    /// <summary>
    /// The filter of the services near you search: one location type, at most one opening time and
    /// at most one collection time.
    /// </summary>
    public class ServicesNearYouFilterModel
    {
        public ServicesNearYouLocationType locationType { get; set; }
        public bool isOpenNow { get; set; }
        public bool isBefore9Am { get; set; }
        public bool isAfter6pm { get; set; }
        public bool isSaturdays { get; set; }
        public bool isSundays { get; set; }
        public bool isStillCollectingToday { get; set; }
        public bool isCollectingWithing60Minutes { get; set; }
        public bool isCollectingTodayAfter5pm { get; set; }
        public bool isCollectingOnSaturdays { get; set; }
        public bool isCollectingOnSundays { get; set; }

        public ServicesNearYouFilterModel()
        {
        }

        /// <summary>
        /// Copies each field one by one. A field added to the class also has to be added here and
        /// in Equals, or the copy and the comparison will miss it. A null argument throws.
        /// </summary>
        public ServicesNearYouFilterModel(ServicesNearYouFilterModel other)
        {
            locationType = other.locationType;
            isOpenNow = other.isOpenNow;
            isBefore9Am = other.isBefore9Am;
            isAfter6pm = other.isAfter6pm;
            isSaturdays = other.isSaturdays;
            isSundays = other.isSundays;
            isStillCollectingToday = other.isStillCollectingToday;
            isCollectingWithing60Minutes = other.isCollectingWithing60Minutes;
            isCollectingTodayAfter5pm = other.isCollectingTodayAfter5pm;
            isCollectingOnSaturdays = other.isCollectingOnSaturdays;
            isCollectingOnSundays = other.isCollectingOnSundays;
        }

        /// <summary>True when a location type other than All, or any time, is chosen.</summary>
        public bool HasFilter()
        {
            // Compares with a fresh instance, whose location type is the enum's default and whose
            // flags are all false. For example, a filter with only isSundays set returns true.
            return !Equals(new ServicesNearYouFilterModel());
        }

        public override bool Equals(object obj)
        {
            return obj is ServicesNearYouFilterModel other && locationType == other.locationType
                && isOpenNow == other.isOpenNow && isBefore9Am == other.isBefore9Am && isAfter6pm == other.isAfter6pm
                && isSaturdays == other.isSaturdays && isSundays == other.isSundays
                && isStillCollectingToday == other.isStillCollectingToday && isCollectingWithing60Minutes == other.isCollectingWithing60Minutes
                && isCollectingTodayAfter5pm == other.isCollectingTodayAfter5pm && isCollectingOnSaturdays == other.isCollectingOnSaturdays
                && isCollectingOnSundays == other.isCollectingOnSundays;
        }

        /// <summary>
        /// Only the location type feeds the hash. Equal filters always share a location type, so
        /// they hash alike. Filters that differ only in their flags share a hash value.
        /// </summary>
        public override int GetHashCode() => (int)locationType;
    }
}
