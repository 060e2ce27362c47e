/*
 * Builds the office search query: where to search, the location type, the chosen time filters
 * joined by commas, and the offset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Library.SelveTor.Portable.Models.ServicesNearYou;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The services near you search: the nearest locations (offset = how many) to a postcode, or
    /// else to a point, of the filter's type and times.
    /// </summary>
    public static class ServicesNearYouUrl
    {
        public static string Search(string postcode, double latitude, double longitude, ServicesNearYouFilterModel filter, int offset)
        {
            // A postcode wins over the point; coordinates use invariant culture so 51.5 never
            // becomes 51,5 under a comma-decimal locale.
            string where = string.IsNullOrWhiteSpace(postcode)
                ? string.Format(CultureInfo.InvariantCulture, "latitude={0}&longitude={1}", latitude, longitude)
                : "postcode=" + Uri.EscapeDataString(postcode.Trim());
            var times = new List<string>();
            // Collects the name of each set flag; nameof yields the property's name as text, e.g.
            // isOpenNow, so the query names match the model's properties.
            void Add(bool set, string name)
            {
                if (set)
                {
                    times.Add(name);
                }
            }
            // With a null filter every flag is false, so filters= is empty and type takes the
            // default value of locationType's type.
            Add(filter?.isOpenNow == true, nameof(filter.isOpenNow));
            Add(filter?.isBefore9Am == true, nameof(filter.isBefore9Am));
            Add(filter?.isAfter6pm == true, nameof(filter.isAfter6pm));
            Add(filter?.isSaturdays == true, nameof(filter.isSaturdays));
            Add(filter?.isSundays == true, nameof(filter.isSundays));
            Add(filter?.isStillCollectingToday == true, nameof(filter.isStillCollectingToday));
            Add(filter?.isCollectingWithing60Minutes == true, nameof(filter.isCollectingWithing60Minutes));
            Add(filter?.isCollectingTodayAfter5pm == true, nameof(filter.isCollectingTodayAfter5pm));
            Add(filter?.isCollectingOnSaturdays == true, nameof(filter.isCollectingOnSaturdays));
            Add(filter?.isCollectingOnSundays == true, nameof(filter.isCollectingOnSundays));
            // Example: postcode 'AB1 2CD', isOpenNow and isSundays set, offset 10 gives
            // offices/v1/search?postcode=AB1%202CD&type=...&filters=isOpenNow,isSundays&offset=10.
            return BaseUrl.Page($"offices/v1/search?{where}&type={filter?.locationType ?? default}&filters={string.Join(",", times)}&offset={offset}");
        }
    }
}
