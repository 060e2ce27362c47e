/*
 * End-to-end services-near-you journeys on a scripted phone. Each test starts the app, sends text
 * commands and checks the screen dump returned by each call. Find builds the common start: sign
 * in, clear the home-screen prompts, optionally set a device location, then open the Find tab.
 * Every phone is disposed at the end of its test. Assertions match substrings of the dump, such as
 * view ids with their text, marker counts and icons, or an activity header, so they depend on the
 * dump's exact quoting and escaped newlines.
 */
namespace SelveTor.Tests
{
    /// <summary>
    /// Services near you on the phone, signed in from the footer's Find tab: a postcode search, the
    /// map found from the device's location and moved by the user, the filter, a location's screen and
    /// the customer service point from home.
    /// </summary>
    public class ServicesNearYouTests
    {
        /// <summary>
        /// Dismisses the cookie banner, a close button and the service-message popup twice, in the
        /// order they appear after sign-in.
        /// </summary>
        private static readonly string[] Home = { "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close" };

        /// <summary>
        /// When a location is given it is sent before the Find tab opens, so the map starts there;
        /// without it the tests rely on postcode searches.
        /// </summary>
        private static Phone Find(string location = null)
        {
            var phone = Phone.Start();
            phone.LogIn();
            phone.Do(Home);
            if (location != null)
            {
                phone.Do("location " + location);
            }
            phone.Do("tap linear_layout_footer_find");
            return phone;
        }

        [Fact]
        public void A_postcode_lists_the_nearest_locations_or_says_none_is_near()
        {
            using var phone = Find();
            // Typing followed by the keyboard action submits the search without the search button.
            // The lower-case postcode is expected to find the same post office as the upper-case
            // form.
            var screen = phone.Do("type et_postcode \"te1 1aa\"", "action et_postcode");
            Assert.Contains("=== ServicesNearYouActivity ===", screen);
            Assert.Contains("#tv_name \"Testford Post Office\"", screen);
            Assert.Contains("#tv_address \"1 High Street, Testford, TE1 1AA\"", screen);
            Assert.Contains("#tv_distance \"0.0 miles\"", screen);
            Assert.Contains("#tv_name \"Station Road Post Office\"", screen);
            Assert.Contains("10 markers", screen);
            // Markers carry an empty title and the post office pin icon, and the first marker's
            // coordinates are checked exactly.
            Assert.Contains("marker m1 (51.502, -0.124) \"\" [iconPostofficePin]", screen);

            // A postcode the server knows but with nothing nearby empties both the list and the
            // map. Moving the map after a one-second wait then offers Search this area.
            screen = phone.Do("type et_postcode \"ZE2 9XX\"", "tap button_search");
            Assert.Contains("#tv_results \"No locations found\"", screen);
            Assert.Contains("0 markers", screen);
            Assert.Contains("#button_search_this_area \"Search this area\"", phone.Do("wait 1000", "map-move 51.6012 -0.3021"));

            // A postcode the server doesn't know produces an apology instead of an empty list.
            screen = phone.Do("type et_postcode \"XX9 9XX\"", "wait 1000", "tap button_search");
            Assert.Contains("Sorry we don't have that postcode.", screen);
        }

        [Fact]
        public void A_postcode_searched_before_the_device_finds_itself_keeps_its_results()
        {
            // The postcode is searched before any device location arrives. The later location must
            // not replace those results, so nothing from Otherton, which lies near those
            // coordinates, may appear.
            using var phone = Find();
            phone.Do("type et_postcode \"TE1 1AA\"", "tap button_search");
            var screen = phone.Do("location 51.6012 -0.3021");
            Assert.Contains("#tv_name \"Testford Post Office\"", screen);
            Assert.DoesNotContain("Otherton", screen);
        }

        [Fact]
        public void The_map_shows_where_the_device_is_and_searches_where_the_user_moves_it()
        {
            using var phone = Find("51.5021 -0.1241");
            // Tapping a marker switches it to the selected icon and opens its info window. Search
            // this area stays hidden because the user hasn't moved the map.
            var screen = phone.Do("tap-marker 2");
            Assert.Contains("marker m2 (51.5015, -0.1236) \"\" [iconPostboxPinSelected] info-window", screen);
            Assert.Contains("#tv_info_window_title \"Postbox, High Street\"", screen);
            Assert.DoesNotContain("#button_search_this_area", screen);

            // A user move to new coordinates brings up Search this area, and tapping it replaces
            // the list with locations there, dropping the depot.
            screen = phone.Do("wait 1000", "map-move 51.6012 -0.3021");
            Assert.Contains("#button_search_this_area \"Search this area\"", screen);
            screen = phone.Do("tap button_search_this_area");
            Assert.Contains("LinearLayout #ll_row desc=\"Otherton Post Office, ", screen);
            Assert.DoesNotContain("Testford Parcelforce Depot", screen);

            // The same coordinates with a third argument of 11 must give 14 markers, now including
            // the depot the previous search left out.
            screen = phone.Do("map-move 51.6012 -0.3021 11");
            Assert.Contains("14 markers", screen);
            Assert.Contains("#tv_name \"Testford Parcelforce Depot\"", screen);
        }

        [Fact]
        public void A_filter_keeps_the_parcelshops_open_on_sundays()
        {
            using var phone = Find("51.5021 -0.1241");
            // Picks Parcelshop, expands the opening-times section, then picks Sundays; a checked
            // radio is shown with [x].
            var screen = phone.Do("tap button_filter", "tap \"Parcelshop\"", "tap linear_layout_opening_times_header", "tap \"Sundays\"");
            Assert.Contains("RadioButton #rb_filter \"Sundays\" [x]", screen);
            screen = phone.Do("tap button_apply");
            // Apply must close the filter sheet and leave a single marker. The Sunday parcelshop
            // stays and the other parcelshop is dropped.
            Assert.DoesNotContain("--- sheet ---", screen);
            Assert.Contains("1 markers", screen);
            Assert.Contains("#tv_name \"Corner Shop Parcelshop\"", screen);
            Assert.DoesNotContain("Testford Pharmacy Parcelshop", screen);

            // Reopening the filter still shows Parcelshop checked, so the chosen filter is kept
            // between opens.
            screen = phone.Do("wait 1000", "tap button_filter");
            Assert.Contains("RadioButton #rb_filter \"Parcelshop\" [x]", screen);
        }

        [Fact]
        public void A_location_shows_its_times_and_directions()
        {
            using var phone = Find("51.5021 -0.1241");
            // Opening marker 2's info window leads to the location screen for that postbox.
            var screen = phone.Do("tap-marker 2", "tap ll_info_window");
            Assert.Contains("=== ServicesNearYouResultActivity ===", screen);
            Assert.Contains("#tv_name \"Postbox, High Street\"", screen);
            Assert.Contains("#tv_address \"outside 14 High Street\\nTestford\\nTE1 1ST\"", screen);
            Assert.Contains("#tv_times_title \"Collection times\"", screen);
            // Collection times list every weekday in 12-hour form. Saturday has its own earlier
            // time, Sunday shows the no-collection text, and newlines appear escaped in the dump.
            Assert.Contains("#tv_times \"Monday: 5:30pm\\nTuesday: 5:30pm\\nWednesday: 5:30pm\\nThursday: 5:30pm\\nFriday: 5:30pm\\nSaturday: 12pm\\nSunday: No collection today\"", screen);

            screen = phone.Do("tap button_directions");
            // Directions open the browser on a maps URL whose destination is the postbox's own
            // coordinates, the same as marker 2's.
            Assert.Contains("[browser] http://maps.google.com/maps?daddr=51.5015,-0.1236", screen);
        }

        [Fact]
        public void The_customer_service_point_from_home_explains_itself_and_links_to_the_address()
        {
            // Skips Find because the customer service point card is on the home screen.
            using var phone = Phone.Start();
            phone.LogIn();
            var screen = phone.Do(Home);
            Assert.Contains("#tv_local_csp_name \"Testford Customer Service Point\"", screen);

            screen = phone.Do("tap linearLayoutCsp");
            Assert.Contains("=== ServicesNearYouResultActivity ===", screen);
            Assert.Contains("#tv_toolbar_title \"Your customer service point\"", screen);
            Assert.Contains("#tv_address \"1 Station Road\\nTestford\\nTE1 2AB\"", screen);
            Assert.Contains("#tv_times \"Monday: 8am - 6pm\\n", screen);
            Assert.Contains("#tv_what \"What is your customer service point?\"", screen);

            // Update address leads to the account address screen showing the user's postcode,
            // which differs from the point's own postcode.
            screen = phone.Do("tap update_address");
            Assert.Contains("=== MyAccountAddressActivity ===", screen);
            Assert.Contains("#tv_postcode \"TE1 1ST\"", screen);
        }
    }
}
