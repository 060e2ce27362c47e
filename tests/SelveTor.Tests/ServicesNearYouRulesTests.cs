/*
 * Unit checks for the services-near-you helpers and the search URL builder. Each theory feeds
 * fixed inputs to a static helper and compares the result as a tuple, so a change to any one field
 * fails the row. Two shared locations drive the opening-message rows: a post office with Monday
 * and Saturday hours, and a postbox with Monday and Tuesday collections. The clock is passed in
 * rather than read. The filter test also checks the filter's copy constructor and equality, and
 * the last theory checks the type-code predicates, including lower case and null.
 */
using System;
using System.Collections.Generic;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServicesNearYou;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Utils;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules services near you rests on: a location's opening or collection message (whose kind picks its
    /// colour) at a time, distances, and what a filter asks the search for.
    /// </summary>
    public class ServicesNearYouRulesTests
    {
        /// <summary>
        /// Only Monday and Saturday have hours. A Monday evening must therefore look past four
        /// closed days to Saturday, and a Friday evening finds Saturday as "tomorrow".
        /// </summary>
        private static readonly OfficeLocation Office = new()
        {
            Type = "PO",
            OpeningHours = new List<OfficeOpeningHours>
            {
                new() { Day = "Monday", From = "09:00", To = "17:30" },
                new() { Day = "Saturday", From = "09:00", To = "12:30" },
            }
        };

        /// <summary>
        /// A postbox carries collection times instead of opening hours. Monday's is late and
        /// Tuesday's is early, so the rows can tell "tomorrow" from a named weekday and
        /// "collecting" from "collected".
        /// </summary>
        private static readonly OfficeLocation Postbox = new()
        {
            Type = "PB",
            CollectionTimes = new List<OfficeCollectionTime> { new() { Day = "Monday", Time = "17:30" }, new() { Day = "Tuesday", Time = "09:00" } }
        };

        // 14 December 2026 is a Monday.
        [Theory]
        [InlineData("PO", "2026-12-14 08:00", "Closed now", "Opens 9am", ServicesNearYouOpeningType.Closed)]
        [InlineData("PO", "2026-12-14 10:00", "Open now", "Closes 5:30pm", ServicesNearYouOpeningType.Open)]
        [InlineData("PO", "2026-12-14 17:10", "Closes soon", "Closes 5:30pm", ServicesNearYouOpeningType.ClosesSoon)]
        [InlineData("PO", "2026-12-14 18:00", "Closed now", "Opens Saturday 9am", ServicesNearYouOpeningType.Closed)]
        [InlineData("PO", "2026-12-18 18:00", "Closed now", "Opens tomorrow 9am", ServicesNearYouOpeningType.Closed)]
        [InlineData("PB", "2026-12-14 12:00", "Collecting today", "Last collection 5:30pm", ServicesNearYouOpeningType.Open)]
        [InlineData("PB", "2026-12-14 18:00", "Collected today", "Next collection tomorrow 9am", ServicesNearYouOpeningType.Closed)]
        [InlineData("PB", "2026-12-16 12:00", "No collection today", "Next collection Monday 5:30pm", ServicesNearYouOpeningType.Closed)]
        public void Opening_message_by_time(string type, string now, string message, string time, ServicesNearYouOpeningType opening)
        {
            // The type column only picks which fixture is passed. Worked row: at 17:10 on the
            // Monday the office is twenty minutes from its 17:30 close, so the expected result is
            // ClosesSoon with the closing time, not Open.
            var result = ServicesNearYouHelper.GetOpeningMessageAndTime(type == "PB" ? Postbox : Office, DateTime.Parse(now));
            Assert.Equal((message, time, opening), (result.message, result.time, result.locationType));
            // Only postbox results carry the collection-time notice; office results must leave it
            // null.
            Assert.Equal(type == "PB", result.CollectionTimeCovidMessage != null);
        }

        /// <summary>
        /// One decimal place is always shown, even for zero. The boundary is pinned: 0.349 must
        /// give 0.3 and 0.35 must give 0.4.
        /// </summary>
        [Theory]
        [InlineData(0, "0.0 miles")]
        [InlineData(0.349, "0.3 miles")]
        [InlineData(0.35, "0.4 miles")]
        [InlineData(10.26, "10.3 miles")]
        public void Distance_text(double miles, string text) => Assert.Equal(text, ServicesNearYouHelper.GetDistanceFormatted(miles));

        /// <summary>
        /// Each row names the fragment the search URL must contain: the location type by name, then
        /// a filters list naming each flag that is set, left empty when none is.
        /// </summary>
        [Theory]
        [InlineData(ServicesNearYouLocationType.All, false, false, false, "type=All&filters=&")]
        [InlineData(ServicesNearYouLocationType.ParcelShop, false, true, false, "type=ParcelShop&filters=isSundays&")]
        [InlineData(ServicesNearYouLocationType.Postbox, false, false, true, "type=Postbox&filters=isCollectingOnSaturdays&")]
        [InlineData(ServicesNearYouLocationType.All, true, false, false, "type=All&filters=isOpenNow&")]
        public void A_filter_is_what_the_search_asks_for(ServicesNearYouLocationType type, bool openNow, bool sundays, bool collectingSaturdays, string query)
        {
            var filter = new ServicesNearYouFilterModel { locationType = type, isOpenNow = openNow, isSundays = sundays, isCollectingOnSaturdays = collectingSaturdays };
            // The postcode, the zero coordinates and the count of 10 are the same for every row;
            // only the filter varies.
            Assert.Contains(query, ServicesNearYouUrl.Search("TE1 1AA", 0, 0, filter, 10));
            // HasFilter is expected false only for the All row with no flags set, so a bare type
            // of All counts as no filter.
            Assert.Equal(query != "type=All&filters=&", filter.HasFilter());
            // The copy constructor must carry every flag for the copy to compare equal, and
            // equality must look at isAfter6pm, which no row sets.
            Assert.Equal(filter, new ServicesNearYouFilterModel(filter));
            Assert.NotEqual(filter, new ServicesNearYouFilterModel(filter) { isAfter6pm = true });
        }

        [Theory]
        [InlineData("PB", true, false, false)]
        [InlineData("pbp", false, true, false)]
        [InlineData("PL", false, false, true)]
        [InlineData("PO", false, false, false)]
        [InlineData(null, false, false, false)]
        public void Postbox_kinds(string type, bool postbox, bool priority, bool parcel)
        {
            // Lower-case "pbp" is expected to count as a priority postbox but not as a plain
            // postbox. A null type must give false for all three checks rather than throw.
            Assert.Equal((postbox, priority, parcel), (ServicesNearYouHelper.IsPostbox(type), ServicesNearYouHelper.IsPostboxPriority(type), ServicesNearYouHelper.IsParcelPostbox(type)));
        }
    }
}
