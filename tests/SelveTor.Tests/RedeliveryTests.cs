/*
 * Drives the app on a fresh phone through scripted tap, type and select commands. It checks the
 * rendered screen text and, where a booking or change is sent, the data the server recorded. Each
 * test starts its own phone and, with it, its own server, so counters such as the daily allowance
 * begin anew. Shared helpers build command sequences: the guest entry route, the in-flight route
 * up to choosing an option, the address finder and the signed-in start. Server data is read here
 * under the server state's lock.
 */
using System.Text.Json.Nodes;

namespace SelveTor.Tests
{
    /// <summary>
    /// Redelivery on the phone: the menu with its guide and tooltip, booking from a card, the
    /// history, the guest allowance, and changing an item's delivery in flight, option by option.
    /// </summary>
    public class RedeliveryTests
    {
        /// <summary>
        /// Tracking number of the in-flight item; every in-flight test enters it, and the server's
        /// last request is read back under this key.
        /// </summary>
        private const string OnItsWay = "CD234567896GB";

        /// <summary>
        /// Enters as a guest, taps through the opening prompts and two service messages, opens
        /// redelivery, then runs the caller's commands. Take(6) on it stops at the guest menu
        /// before redelivery is opened.
        /// </summary>
        private static string[] Guest(params string[] then) =>
            new[] { "tap \"Continue as guest\"", "tap Agree", "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close",
                "tap btn_service_message_close", "tap \"Missed your delivery?\"" }.Concat(then).ToArray();

        /// <summary>From the booking questions: the tracking number, its postcode, then option n of the first day.</summary>
        private static string[] InFlight(int option, string postcode = "\"M1 1AE\"") => new[]
        {
            "tap ll_rdo_btn_no", "tap ll_rdo_btn_tracking_yes", $"type redelivery_order_number_edittext {OnItsWay}", "tap button_continue2",
            $"type edittext_postcode {postcode}", "tap button_continue", $"select locations_dropdown {option}", "tap btn_continue"
        };

        /// <summary>
        /// Option 3 plus an email and its confirmation make one complete guest booking. The array
        /// is built once and reused, and each run counts against the guest's daily allowance.
        /// </summary>
        private static readonly string[] Renotify = InFlight(3).Concat(new[] { "type edit_text_email guest@example.com", "tap button_confirm_my_address" }).ToArray();

        /// <summary>
        /// Returns a deep copy of the server's last option request for the item, so it stays
        /// readable after the lock is released. It returns null when none has been recorded.
        /// </summary>
        private static JsonNode LastRequest(Phone phone)
        {
            lock (phone.Server.State.Lock)
            {
                return phone.Server.State.Data["redelivery"]["lastOptionRequests"]?[OnItsWay]?.DeepClone();
            }
        }

        /// <summary>
        /// Opens the address finder, searches a postcode, taps the result whose first line matches
        /// and confirms it. A test that confirms differently drops the last step.
        /// </summary>
        private static string[] FindAddress(string postcode, string firstLine) =>
            new[] { "tap btn_find_address", $"type tie_find_postcode \"{postcode}\"", "tap btn_find_postcode_address", $"tap \"{firstLine}\"", "tap ll_find_postcode_result" };

        /// <summary>
        /// Logs in with the seeded account, taps past the same opening prompts the guest route
        /// meets, then runs the caller's commands and returns the last screen.
        /// </summary>
        private static string SignedIn(Phone phone, params string[] then)
        {
            phone.LogIn();
            return phone.Do(new[] { "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close" }.Concat(then).ToArray());
        }

        [Fact]
        public void Menu_shows_the_guide_once_then_the_cards_and_the_tooltip_links()
        {
            // Signed in, redelivery opens on the guide first.
            using var phone = Phone.Start();
            var screen = SignedIn(phone, "tap \"Missed your delivery?\"");
            Assert.Contains("=== RedeliveryPreviewActivity ===", screen);
            Assert.Contains("\"Received a Something for you card?\"", screen);

            // Steps through the guide. Its link opens the help page in the browser, which the
            // screen text shows with a browser marker.
            screen = phone.Do("tap btn_next", "wait 1000", "tap btn_next", "tap image_view_intro_layout_link");
            Assert.Contains("\"Or you can collect\"", screen);
            Assert.Contains("[browser] ", screen);
            Assert.Contains("/help/manage-deliveries", screen);

            screen = phone.Do("tap \"Get started\"");
            Assert.Contains("=== RedeliveryActivity ===", screen);
            Assert.Contains("#tv_title \"Redelivery history\"", screen);
            // The tooltip's lost-card hint names the card and links to its help page.
            screen = phone.Do("tap iv_right", "tap tv_hint_lost_card");
            Assert.Contains("#tv_hint_seconds \"What is a Something for you card?\"", screen);
            Assert.Contains("/help/redelivery/lost-card", screen);

            // Reopening redelivery goes straight to the main redelivery screen, so the guide
            // appears only the first time.
            screen = phone.Do("tap btn_ok", "back", "tap \"Missed your delivery?\"");
            Assert.Contains("=== RedeliveryActivity ===", screen);
        }

        [Fact]
        public void History_lists_a_booking_and_deletes_it()
        {
            using var phone = Phone.Start();
            // Books as a signed-in user without tracking. The footer's track and find links are
            // tried and abandoned on the way, and back after leaving returns to the address step.
            var screen = SignedIn(phone, "tap \"Missed your delivery?\"", "tap btn_close", "tap \"Book a redelivery\"", "tap ll_rdo_btn_no", "tap ll_rdo_btn_tracking_no",
                "type tie_name \"Ann Example\"", "select ac_spr_date_on_card 0", "tap button_continue", "tap linear_layout_footer_track", "wait 1000", "tap Cancel",
                "tap linear_layout_footer_find", "wait 1000", "tap \"Leave this page\"", "wait 1000", "back");
            Assert.Contains("=== Redelivery3AddressActivity ===", screen);

            // Picks an address from the postcode search, enters a letter's number and steps to the
            // check screen, where the signed-in email is already filled in.
            screen = phone.Do("type tie_lp_deliveryAddress_address \"TE1 1ST\"", "tap tv_list_item", "tap \"12 High Street,Testford, TE1 1ST\"",
                "tap btn_registration_address_search", "check cb_item_letter", "type tie_item_number AB123456785GB", "tap button_next", "tap button_next", "tap button_next");
            Assert.Contains("#editTextEmail \"ann@example.com\"", screen);

            // The reference RD10000001 appears in the history together with the item number.
            screen = phone.Do("tap buttonPrimaryConfirmRedelivery", "tap \"Redelivery history\"");
            Assert.Contains("=== RedeliveryHistoryActivity ===", screen);
            Assert.Contains("\"Redelivery reference: RD10000001\"", screen);
            Assert.Contains("\"Reference number: AB123456785GB\"", screen);

            // Deleting returns to the main redelivery screen, and the history is then empty.
            screen = phone.Do("tap btn_history_delete", "tap Delete");
            Assert.Contains("=== RedeliveryActivity ===", screen);
            screen = phone.Do("tap \"Redelivery history\"");
            Assert.DoesNotContain("RD10000001", screen);
            Assert.Contains("#viewMessage \"You have no redelivery history yet.\"", screen);
        }

        [Fact]
        public void Changing_the_date_from_the_check_keeps_the_post_office_and_another_booking_starts_at_the_first_question()
        {
            using var phone = Phone.Start();
            // Goes through to the check screen with a Post Office chosen, then edits the date from
            // there. Stepping on lands back on the office choice rather than restarting the
            // booking.
            var screen = SignedIn(phone, "tap \"Missed your delivery?\"", "tap btn_close", "tap \"Book a redelivery\"", "tap ll_rdo_btn_no", "tap ll_rdo_btn_tracking_yes",
                "tap button_continue2", "type tie_name \"Ann Example\"", "select ac_spr_date_on_card 0", "tap button_continue", "type tie_lp_deliveryAddress_address \"TE1 1ST\"",
                "tap tv_list_item", "tap \"12 High Street,Testford, TE1 1ST\"", "tap btn_registration_address_search", "check cb_item_letter",
                "type tie_item_number AB123456785GB", "tap button_next", "wait 1100", "tap button_next", "tap linear_layout_local_post_office_select", "tap button_next",
                "tap \"Testford Post Office\"", "tap button_next", "tap imageViewInformationTriangleEdit1", "select RedeliveryNewDate 1", "wait 1100", "tap button_next",
                "wait 1100", "tap button_next");
            Assert.Contains("=== Redelivery7WhereOfficeActivity ===", screen);

            // Completing the booking and choosing to book another starts at the first booking
            // question.
            screen = phone.Do("tap \"Testford Post Office\"", "tap button_next", "tap buttonPrimaryConfirmRedelivery", "tap \"Book another redelivery\"");
            Assert.Contains("#tv_title \"Do you have more than one item?\"", screen);
        }

        [Fact]
        public void Guest_books_a_card_redelivery_to_a_post_office()
        {
            using var phone = Phone.Start();
            // Entry 18 of the card dates is refused with a message before anything else is asked.
            var screen = phone.Do(Guest("tap ll_rdo_btn_yes", "select ac_spr_date_on_card 18"));
            Assert.Contains("Redelivery not available for this item", screen);

            // After OK, entry 2 is accepted and the address is then found from a postcode search.
            screen = phone.Do("tap OK", "type tie_name \"Jo Bloggs\"", "select ac_spr_date_on_card 2", "tap button_continue",
                "type tie_lp_deliveryAddress_address \"TE1 1ST\"", "tap tv_list_item", "tap \"10 High Street,Testford, TE1 1ST\"",
                "tap btn_registration_address_search");
            Assert.Contains("=== Redelivery4ItemActivity ===", screen);

            screen = phone.Do("check cb_item_parcel", "select ac_number_of_items 1", "tap button_next", "select RedeliveryNewDate 1", "tap button_next",
                "tap linear_layout_local_post_office_select", "tap button_next", "tap \"Testford Post Office\"", "tap button_next");
            Assert.Contains("#textViewInfoAnswer2 \"Testford Post Office, 1 High Street, Testford, TE1 1AA\"", screen);
            // Entry 1 of the item count dropdown reads back on the check screen as 2 items.
            Assert.Contains("#textViewInfoAnswer3 \"2\"", screen);

            screen = phone.Do("type editTextEmail jo@example.com", "tap buttonPrimaryConfirmRedelivery");
            Assert.Contains("=== Redelivery9ConfirmationActivity ===", screen);
            Assert.Contains("#textview_caseref \"RD10000001\"", screen);
            // One guest booking leaves 4 of the day's 5.
            Assert.Contains("You have 4 redelivery bookings remaining today.", screen);
            // The booking is read from the server's data under its lock, keyed by the reference
            // shown on screen.
            lock (phone.Server.State.Lock)
            {
                var booking = phone.Server.State.Data["redelivery"]["bookings"]["RD10000001"];
                Assert.Equal("Jo Bloggs", (string)booking["NameOnCard"]);
                Assert.Equal("jo@example.com", (string)booking["EmailAddress"]);
            }
        }

        [Fact]
        public void A_postcode_without_redelivery_dates_is_explained_with_a_help_link()
        {
            using var phone = Phone.Start();
            // A manually entered address whose postcode the server does not know reaches the item
            // step and stops there.
            var screen = phone.Do(Guest("tap ll_rdo_btn_yes", "type tie_name \"Jo Bloggs\"", "select ac_spr_date_on_card 2", "tap button_continue",
                "tap tv_registration_address_manualEntry", "type tie_lp_deliveryAddress_propertyNumber 9", "type tie_lp_deliveryAddress_street \"Nowhere Lane\"",
                "type tie_lp_deliveryAddress_city Nowhere", "type tie_lp_deliveryAddress_postcode \"ZZ9 9ZZ\"", "tap btn_registration_address_search",
                "check cb_item_parcel", "tap button_next"));
            Assert.Contains("#viewMessage \"Sorry we don't have that postcode.\"", screen);
            // More information opens the redelivery help page with a query string.
            Assert.Contains("/help/redelivery?", phone.Do("tap \"More information\""));
        }

        [Fact]
        public void Guests_are_warned_as_their_daily_bookings_run_out_and_stopped_at_none()
        {
            using var phone = Phone.Start();
            var next = new[] { "back", "tap \"Missed your delivery?\"" };
            var notNow = new[] { "tap \"Not now\"" };
            // This is the first booking. The second shows the countdown: 5 allowed, 2 used, 3
            // left.
            phone.Do(Guest(Renotify));
            var screen = phone.Do(next.Concat(Renotify).ToArray());
            Assert.Contains("#tv_countdown \"You have 3 redelivery bookings remaining today.", screen);

            // This is the third booking. Reopening redelivery then warns that 2 are left.
            phone.Do(next.Concat(Renotify).ToArray());
            Assert.Contains("#viewTitle \"You have 2 redelivery bookings remaining today\"", phone.Do(next));
            // Not now dismisses the warning and a fourth booking follows; reopening then warns
            // that 1 is left.
            Assert.Contains("#viewTitle \"You have 1 redelivery booking remaining today\"", phone.Do(notNow.Concat(Renotify).Concat(next).ToArray()));

            // The fifth booking's result says all 5 are used and offers no confirm button.
            // Reopening shows the same warning, and Not now returns to the guest menu.
            screen = phone.Do(notNow.Concat(Renotify).ToArray());
            Assert.Contains("You have used all 5 of your redelivery bookings today.", screen);
            Assert.DoesNotContain("#button_confirm", screen);
            Assert.Contains("#viewTitle \"You have used all 5 of your redeliveries today\"", phone.Do(next));
            Assert.Contains("=== GuestMainMenuActivity ===", phone.Do(notNow));
        }

        [Fact]
        public void Postcode_check_refuses_another_postcode_and_takes_the_items_in_any_form()
        {
            using var phone = Phone.Start();
            // Take(6) stops after the postcode check. The item belongs to M1 1AE, so SW1A 1AA is
            // refused.
            var screen = phone.Do(Guest(InFlight(0, "\"SW1A 1AA\"").Take(6).ToArray()));
            Assert.Contains("#viewTitle \"Incorrect postcode\"", screen);

            // ABC fails the format check, while m11ae, in lower case with no space, is accepted as
            // the item's postcode.
            screen = phone.Do("tap OK", "wait 1000", "type edittext_postcode ABC", "tap button_continue");
            Assert.Contains("#textinput_error \"Please provide a valid postcode.\"", screen);

            screen = phone.Do("wait 1000", "type edittext_postcode m11ae", "tap button_continue");
            Assert.Contains("=== RedeliveryInflightChooseOptionActivity ===", screen);
            Assert.Contains("#redelivery_inflight_dates_dropdown \"", screen);
        }

        [Fact]
        public void Choosing_an_option_lists_the_items_options_and_shows_a_request_already_made()
        {
            using var phone = Phone.Start();
            // On a first visit the chooser shows no already-submitted card, and continuing with no
            // option picked shows an error on the option field.
            var screen = phone.Do(Guest(InFlight(0).Take(6).ToArray()));
            Assert.DoesNotContain("card_already_submitted", screen);
            screen = phone.Do("tap btn_continue");
            Assert.Contains("#locationOnputWrapperError", screen);
            Assert.Contains("=== RedeliveryInflightChooseOptionActivity ===", screen);

            // Entries 0, 4 and 5 of the option list show these names. Entry 3 is then booked as
            // delivery to the original address.
            foreach (var (n, name) in new[] { (0, "Leave in a safeplace"), (4, "Collect from Post Office®"), (5, "Collect from delivery office") })
            {
                Assert.Contains($"#locations_dropdown \"{name}\"", phone.Do($"select locations_dropdown {n}"));
            }
            phone.Do("select locations_dropdown 3", "wait 1000", "tap btn_continue", "type edit_text_email guest@example.com", "tap button_confirm_my_address");

            // Entering the same item again shows the existing request and offers to change its
            // date.
            screen = phone.Do(new[] { "back", "tap \"Missed your delivery?\"" }.Concat(InFlight(0).Take(6)).ToArray());
            Assert.Contains("#tv_already_submitted_message_1 \"We've already got a request", screen);
            Assert.Contains("Change delivery date", screen);
        }

        [Fact]
        public void Signed_in_change_needs_a_date_keeps_the_option_over_a_date_change_and_opens_the_history_once()
        {
            using var phone = Phone.Start();
            // Edits the server data so the item has 0 days. The signed-in change then cannot
            // continue past the option step.
            LoginTests.Server(phone, d => d["redelivery"]["items"][OnItsWay]["Days"] = 0);
            var screen = SignedIn(phone, new[] { "tap \"Missed your delivery?\"", "tap btn_close", "tap \"Book a redelivery\"" }.Concat(InFlight(0).Take(6)).Append("tap btn_continue").ToArray());
            Assert.Contains("#textinput_error \"Please select the required information\"", screen);

            // With 5 days the date list is filled, and option 4 on date entry 1 leads to the
            // office map.
            LoginTests.Server(phone, d => d["redelivery"]["items"][OnItsWay]["Days"] = 5);
            screen = phone.Do("back", "wait 1000", "tap button_continue", "select locations_dropdown 4", "select redelivery_inflight_dates_dropdown 1", "tap btn_continue");
            Assert.Contains("=== RedeliveryInflightOfficeActivity ===", screen);

            // After a marker is chosen and the change sent, opening the history from the thank-you
            // screen and backing out returns to the thank-you screen.
            screen = phone.Do("wait 1200", "tap-marker 1", "tap button_select_office", "tap \"Redelivery history\"", "tap OK", "back");
            Assert.Contains("=== RedeliveryInflightThankYouActivity ===", screen);
        }

        [Fact]
        public void Safe_place_other_needs_a_description_warns_about_bins_and_is_sent_as_code_20010()
        {
            using var phone = Phone.Start();
            // Entry 4 of the safe-place list with no description keeps the user on the page and
            // sends nothing.
            var screen = phone.Do(Guest(InFlight(0)).Concat(new[] { "select dropdown_safeplace 4", "type etEmail guest@example.com", "tap button_submit" }).ToArray());
            Assert.Contains("=== RedeliveryInflightSafePlaceActivity ===", screen);
            Assert.Null(LastRequest(phone));

            // A description mentioning bins brings up a bin warning before anything is sent.
            screen = phone.Do("type etoutline_safeplace_description \"Behind the bins\"", "type etoutline_safeplace_instruction \"Gate code 1234\"", "wait 1000", "tap button_submit");
            Assert.Contains("#viewTitle \"Did you say bin?\"", screen);

            // Continuing sends the request with location code 20010 and both texts. The thank-you
            // screen shows the instructions and, unlike the Post Office route, no ID line.
            screen = phone.Do("tap \"Save and continue\"");
            Assert.Contains("=== RedeliveryInflightThankYouActivity ===", screen);
            Assert.Contains($"#tracking_number \"{OnItsWay}\"", screen);
            Assert.Contains("#tv_thank_you_instructions_message \"Gate code 1234\"", screen);
            Assert.DoesNotContain("#tv_id_text", screen);
            var sent = LastRequest(phone);
            Assert.Equal(("20010", "Behind the bins", "Gate code 1234"), ((string)sent["SafePlaceDetails"]["LocationCode"],
                (string)sent["SafePlaceDetails"]["LocationText"], (string)sent["SafePlaceDetails"]["AdditionalDetails"]));
            Assert.Equal("safePlaceInflight", (string)sent["OptionDetails"]["OptionType"]);
        }

        [Fact]
        public void Neighbour_is_found_by_postcode_checked_and_sent()
        {
            using var phone = Phone.Start();
            // Option 1 leads to the address finder. The final confirm tap is dropped and the
            // postcode field's action is fired instead, after which the result's second line shows
            // town and postcode.
            var screen = phone.Do(Guest(InFlight(1)).Concat(FindAddress("M1 1AF", "20 Portland Street").SkipLast(1)).Append("action tie_find_postcode").ToArray());
            Assert.Contains("#tv_find_postcode_address_2 \"Manchester, M1 1AF\"", screen);
            screen = phone.Do("tap \"20 Portland Street\"", "tap ll_find_postcode_result");
            // The chosen address is shown with one line per part.
            Assert.Contains("#chosen_delivery_address_value \"20 Portland Street\\nManchester\\nM1 1AF\"", screen);

            screen = phone.Do("type et_confirm_email guest@example.com", "tap button_confirm_and_book");
            Assert.Contains("=== RedeliveryInflightThankYouActivity ===", screen);
            // The server receives the neighbour's postcode, not the item's.
            Assert.Equal("M1 1AF", (string)LastRequest(phone)["Address"]["Postcode"]);
            Assert.Equal("neighbourInflight", (string)LastRequest(phone)["OptionDetails"]["OptionType"]);
        }

        [Fact]
        public void Deliver_to_my_address_needs_an_email_then_keeps_the_original_address()
        {
            using var phone = Phone.Start();
            // Option 3 shows the item's own address, and confirming without an email is refused.
            var screen = phone.Do(Guest(InFlight(3)).Append("tap button_confirm_my_address").ToArray());
            Assert.Contains("#tv_redelivery_my_address_address \"1 Piccadilly Gardens, Manchester, M1 1AE\"", screen);
            Assert.Contains("#textinput_error \"Please enter a valid email address\"", screen);

            screen = phone.Do("type edit_text_email guest@example.com", "tap button_confirm_my_address");
            Assert.Contains("#email \"guest@example.com\"", screen);
            // The request carries the item's original postcode as a renotify option.
            Assert.Equal("M1 1AE", (string)LastRequest(phone)["Address"]["Postcode"]);
            Assert.Equal("renotifyInflight", (string)LastRequest(phone)["OptionDetails"]["OptionType"]);
        }

        [Fact]
        public void Another_address_must_be_in_the_items_postcode_area()
        {
            using var phone = Phone.Start();
            // Option 2 with an address in SW1A is refused, because the item's area is M1.
            var screen = phone.Do(Guest(InFlight(2)).Concat(FindAddress("SW1A 1AB", "10 The Mall"))
                .Concat(new[] { "type et_confirm_email guest@example.com", "tap button_confirm_and_book" }).ToArray());
            Assert.Contains("\"Sorry this address isn't in your postcode.\"", screen);
            // Going back to the chooser and continuing names the allowed M1 area, and no request
            // has been sent.
            Assert.Contains("another address in M1,", phone.Do("tap OK", "back", "wait 1000", "tap btn_continue"));
            Assert.Null(LastRequest(phone));

            // An address in M1 2AD, inside M1, is accepted and sent as another address.
            screen = phone.Do(FindAddress("M1 2AD", "7 Whitworth Street")
                .Concat(new[] { "type et_confirm_email guest@example.com", "tap button_confirm_and_book" }).ToArray());
            Assert.Contains("=== RedeliveryInflightThankYouActivity ===", screen);
            Assert.Equal("anotherAddressInflight", (string)LastRequest(phone)["OptionDetails"]["OptionType"]);
        }

        [Fact]
        public void Delivery_office_explains_collection_and_offers_guests_to_log_in()
        {
            using var phone = Phone.Start();
            // Option 5 explains collection from the delivery office and offers to book another
            // redelivery.
            var screen = phone.Do(Guest(InFlight(5)));
            Assert.Contains("=== RedeliveryInflightDeliveryOfficeActivity ===", screen);
            Assert.Contains("#button_track_another_item \"Book another redelivery\"", screen);

            // Guests are offered a log-in from here, and choosing it sends no request.
            screen = phone.Do("tap \"Log in or register\"");
            Assert.Contains("#button \"Log in\"", screen);
            Assert.Null(LastRequest(phone));
        }

        [Fact]
        public void Office_is_chosen_on_the_map_or_in_the_list_and_sent()
        {
            using var phone = Phone.Start();
            // Option 4 lists the nearest office, with the select button disabled until a location
            // is chosen.
            var screen = phone.Do(Guest(InFlight(4)));
            Assert.Contains("#tv_post_office_name \"Piccadilly Post Office\"", screen);
            Assert.Contains("(disabled)", screen);

            // After a pause the screen is read again and marker 2 is tapped. The button label
            // followed directly by a line break shows it is no longer disabled.
            Thread.Sleep(1200);
            screen = phone.Do("screen", "tap-marker 2");
            Assert.Contains("#button_select_office \"Select this location\"\n", screen);
            Assert.Contains("marker m1 (53.4812, -2.2368) \"\" [ic_map_office_outbound_post_office]", screen);

            // Selecting sends the chosen office's name as the building name. The thank-you screen
            // shows its address and an ID line.
            screen = phone.Do("type et_office_email guest@example.com", "tap button_select_office");
            Assert.Contains("=== RedeliveryInflightThankYouActivity ===", screen);
            Assert.Contains("#tv_thank_you_value \"Oxford Road Post Office\\n80 Oxford Road", screen);
            Assert.Contains("#tv_id_text", screen);
            Assert.Equal("Oxford Road Post Office", (string)LastRequest(phone)["Address"]["BuildingName"]);
            Assert.Equal("postOfficeInflight", (string)LastRequest(phone)["OptionDetails"]["OptionType"]);
        }

        [Fact]
        public void Thank_you_after_a_change_from_tracking_offers_to_track_another_item()
        {
            using var phone = Phone.Start();
            // Guest().Take(6) stops at the guest menu, and the change starts from tracking the
            // item. Skip(6) on the in-flight route keeps only choosing option 3 and continuing.
            var screen = phone.Do(Guest().Take(6).Concat(new[] { "tap \"Track\"", $"type et_tracking_number {OnItsWay}", "tap button_track",
                "tap \"Change delivery options\"", "type edittext_postcode \"M1 1AE\"", "tap button_continue" }).Concat(InFlight(3).Skip(6)).ToArray());
            Assert.Contains("=== RedeliveryInflightDeliverToMyAddressActivity ===", screen);

            // A change confirmed from tracking shows no allowance countdown. It offers to track
            // another item, which opens the tracking screen.
            screen = phone.Do("type edit_text_email guest@example.com", "tap button_confirm_my_address");
            Assert.Contains("#tv_toolbar_title \"Change confirmed\"", screen);
            Assert.Contains("#email \"guest@example.com\"", screen);
            Assert.DoesNotContain("#tv_countdown", screen);
            Assert.Contains("=== AnonTrackAnItemActivity ===", phone.Do("tap \"Track another item\""));
        }
    }
}
