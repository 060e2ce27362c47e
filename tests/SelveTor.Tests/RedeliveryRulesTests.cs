/*
 * Checks the redelivery helper methods directly, with no phone or server. Each test feeds fixed
 * inputs to one or two static helpers and compares the result with the expected value from its
 * inline data.
 */
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Utils;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules redelivery rests on: the card dates offered, who may take an item, the in-flight
    /// days and options, the confirmation email, the bins warning and where error codes lead.
    /// </summary>
    public class RedeliveryRulesTests
    {
        /// <summary>
        /// Builds one option per type, all in the given group, as input for the in-flight helpers.
        /// </summary>
        private static List<InflightOption> Options(string group, params string[] types) =>
            types.Select(t => new InflightOption { OptionType = t, OptionGroup = group }).ToList();

        [Theory]
        [InlineData(0, 2)]
        [InlineData(17, 19)]
        public void Card_dates_are_today_back_to_n_days_then_earlier(int days, int count)
        {
            // Worked: days 17 gives today and the 17 days before it, 18 dated entries, plus a
            // final entry mentioning earlier, so 19. Days 0 gives today plus that entry, so 2, and
            // then dates[0] and dates[^2] are the same entry.
            var dates = RedeliveryHelper.GetDateListFromTodayPriorToASpecifiedDays(days);
            Assert.Equal(count, dates.Length);
            Assert.Equal(DateTime.Today.ToString("d MMMM yyyy"), dates[0]);
            Assert.Equal(DateTime.Today.AddDays(-days).ToString("d MMMM yyyy"), dates[^2]);
            Assert.Contains("earlier", dates[^1], StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A row with no types passes an empty list, which is expected to be offered. One SignedFor
        /// or SpecialDelivery type is enough to withhold the option.
        /// </summary>
        [Theory]
        [InlineData(true, "Letter", "Parcel")]
        [InlineData(false, "Parcel", "SignedFor")]
        [InlineData(false, "SpecialDelivery")]
        [InlineData(true)]
        public void Nearby_address_is_offered_unless_an_item_needs_the_addressee(bool offered, params string[] types) =>
            Assert.Equal(offered, RedeliveryHelper.IsDeliverToNeighbourOptionAvailable(types.ToList()));

        [Theory]
        [InlineData("doorstep", "deliveryToMyAddressInflight,postOfficeInflight,safePlaceInflight", true, false)]
        [InlineData("doorstep", "deliveryOfficeInflight,postOfficeInflight,neighbourInflight", true, true)]
        [InlineData("inflight", "renotifyInflight,neighbourInflight", false, false)]
        public void One_collect_option_is_listed_and_the_days_offices_are_known(string group, string types, bool doorstep, bool deliveryOffice)
        {
            var options = Options(group, types.Split(','));
            var listed = RedeliveryHelper.RemoveDuplicateCollectYourParcelOption(options).Select(x => x.OptionType).ToList();
            // After duplicate removal at most one office option may remain, whichever of the two
            // offices the day had.
            Assert.True(listed.Count(x => x.EndsWith("OfficeInflight")) <= 1);
            Assert.Equal(doorstep, RedeliveryHelper.GetInflightOptionType(options) == RedeliveryOptionGroupType.doorstep);
            // With true the check is expected to find the delivery office option, with false the
            // Post Office one. The expected value for false comes from a plain substring test on
            // the joined type list.
            Assert.Equal(deliveryOffice, RedeliveryHelper.HasOfficeGroupForChosenDate(true, options));
            Assert.Equal(types.Contains("postOffice"), RedeliveryHelper.HasOfficeGroupForChosenDate(false, options));
        }

        [Fact]
        public void In_flight_days_are_listed_earliest_first_by_their_name_once_each()
        {
            // Two of the three days are the same and they arrive out of order. The keys must come
            // back earliest first, with the duplicate merged, formatted as weekday, day and month.
            var days = new[] { new DateTime(2026, 5, 18), new DateTime(2026, 5, 15), new DateTime(2026, 5, 18) }
                .Select(d => new InflightDatewiseOptions { OptDt = d, Option = Options("inflight", "renotifyInflight") }).ToList();
            Assert.Equal(new[] { "Friday 15 May", "Monday 18 May" }, RedeliveryHelper.GetInflightOptionsDateDictionary(days).Keys);
        }

        /// <summary>
        /// A non-empty signed-in email is returned and not editable. Null or empty counts as
        /// absent: then the item's updated email is returned, or the original when that is null,
        /// and the field stays editable.
        /// </summary>
        [Theory]
        [InlineData("ann@example.com", "new@example.com", "old@example.com", false, "ann@example.com")]
        [InlineData(null, "new@example.com", "old@example.com", true, "new@example.com")]
        [InlineData("", null, "old@example.com", true, "old@example.com")]
        public void Confirmation_email_is_the_users_own_or_the_items_latest(string auth, string updated, string original, bool editable, string email) =>
            Assert.Equal(Tuple.Create(editable, email), RedeliveryHelper.GetLastOptionEmail(auth, updated, original));

        /// <summary>
        /// The match is not a plain substring. Robin contains bin yet is expected not to trigger,
        /// while bins and wheelie bin do.
        /// </summary>
        [Theory]
        [InlineData("Behind the bins", "", true)]
        [InlineData("Shed", "next to the wheelie bin", true)]
        [InlineData("Cabinet by the door", "robin feeder", false)]
        public void Bins_in_a_safe_place_are_noticed(string description, string instructions, bool bins) =>
            Assert.Equal(bins, DeliveryPreferenceHelper.SafePlaceDescriptionHasBins(description, instructions));

        [Theory]
        [InlineData("E1601", "result")]
        [InlineData("E1602", "track")]
        [InlineData("E1603", "track after submit")]
        [InlineData("E1604", "choose again")]
        [InlineData("E1605", "")]
        public void Error_codes_lead_to_their_screens(string code, string where)
        {
            var lists = new Dictionary<string, List<string>>
            {
                ["result"] = RedeliveryHelper.GetErrorsThatRedirectToTrackingResultPage(),
                ["track"] = RedeliveryHelper.GetErrorsThatRedirectToTrackingPageGetRequest(),
                ["track after submit"] = RedeliveryHelper.GetErrorsThatRedirectToTrackingPagePostRequest(),
                ["choose again"] = RedeliveryHelper.GetErrorsThatRedirectToChooseOptionsPostRequest()
            };
            // Concatenating the names of every list that holds the code gives the one expected
            // name. It gives an empty string when no list holds it (E1605), and a joined pair that
            // fails the assertion if a code sits in two lists.
            Assert.Equal(where, string.Concat(lists.Where(x => x.Value.Contains(code)).Select(x => x.Key)));
        }
    }
}
