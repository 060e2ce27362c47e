using System.Text.Json.Nodes;

namespace SelveTor.Tests
{
    /// <summary>
    /// The shell on the phone: onboarding, the guest and signed-in homes, cookie consent, service
    /// messages, help, review and update, push messages, the account menu and the promotions sheet.
    /// </summary>
    public class ShellTests
    {
        /// <summary>
        /// The seeded account's id: the installation's first tag must equal it, and a push carries
        /// it as key_2 to reach this user.
        /// </summary>
        private const string AnnGuid = "5b8f0a52-0001-4c1e-9b1a-000000000001";

        /// <summary>Signs in as ann, accepts all cookies, closes the onboarding and both service messages.</summary>
        private static string Home(Phone phone)
        {
            // The taps close, in order, the cookie banner, the onboarding and one pop-up per
            // service message; if the seeded messages change, the number of closing taps here must
            // change with them.
            phone.LogIn();
            return phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close");
        }

        [Fact]
        public void Onboarding_walks_its_slides_and_dont_show_again_is_kept()
        {
            // Not in a using block: Restart closes this phone's app without stopping the server,
            // and the restarted phone inherits ownership, so disposing `again` stops the server.
            var phone = Phone.Start();
            var screen = phone.LogIn();
            Assert.Contains("=== OnboardingActivity ===", screen);

            // After the third btn_next the last slide shows btn_continue instead of btn_next.
            screen = phone.Do("tap \"Accept all\"", "tap btn_next", "wait 1000", "tap btn_next", "wait 1000", "tap btn_next");
            Assert.Contains("#txt_title \"And it doesn't end there\"", screen);
            Assert.Contains("#btn_continue \"Continue\"", screen);
            Assert.DoesNotContain("#btn_next", screen);

            // The restart then proves that both "don't show again" and the cookie choice were
            // written to the data folder, since neither prompt comes back.
            Assert.Contains("=== HomeMainMenuActivity ===", phone.Do("tap tv_link_continue_dont_show"));
            using var again = phone.Restart();
            Assert.Contains("=== HomeMainMenuActivity ===", again.Screen);
            Assert.DoesNotContain("OnboardingActivity", again.Screen);
            Assert.DoesNotContain("We use cookies", again.Screen);
        }

        [Fact]
        public void Guest_home_shows_its_cards_and_opens_tracking()
        {
            using var phone = Phone.Start();
            // A guest agrees to the terms and accepts cookies, then lands on the guest modal
            // before the guest home.
            var screen = phone.Do("tap \"Continue as guest\"", "tap Agree", "tap \"Accept all\"");
            Assert.Contains("=== GuestModalActivity ===", screen);

            // Only one service-message close is needed here, and the assertion below checks that
            // no further message is left.
            screen = phone.Do("tap btn_close", "tap btn_service_message_close");
            Assert.Contains("=== GuestMainMenuActivity ===", screen);
            Assert.Contains("#tv_card_title \"Missed your delivery?\"", screen);
            Assert.Contains("#tv_card_title \"Stamps\"", screen);
            Assert.DoesNotContain("tv_service_message_title", screen);

            Assert.Contains("=== AnonTrackAnItemActivity ===", phone.Do("tap Track"));
            Assert.Contains("=== GuestModalActivity ===", phone.Do("back", "tap \"Tell us your delivery preferences\""));

            // Two left swipes on the pager bring the "Send all your items" card into reach before
            // it is tapped.
            screen = phone.Do("back", "swipe pager left", "swipe pager left", "tap \"Send all your items\"");
            Assert.Contains("#txt_title \"Send all your items\"", screen);
            Assert.Contains("#txt_title \"Arrange a collection from your doorstep\"", phone.Do("tap \"Next\""));
        }

        [Fact]
        public void Home_shows_cards_service_point_ticker_and_logs_out_from_the_menu()
        {
            using var phone = Phone.Start();
            var screen = Home(phone);
            Assert.Contains("#tv_card_title \"Set delivery preferences\"", screen);
            Assert.Contains("#tv_notification_count \"1 new\"", screen);
            Assert.Contains("#tv_nearby_csp_title \"Your nearest customer service point to TE1 1ST\"", screen);
            Assert.Contains("#tv_local_csp_name \"Testford Customer Service Point\"", screen);
            Assert.Contains("#text_view_footer_more \"More\"", screen);
            // The ticker changes its line over time, so the due-today text only appears after the
            // wait.
            Assert.Contains("\"LM678901230GB is due today between 2pm and 4pm\"", phone.Do("wait 5000"));

            Assert.Contains("#tv_address \"1 Station Road\\nTestford\\nTE1 2AB\"", phone.Do("tap linearLayoutCsp"));
            screen = phone.Do("back", "back", "back", "tap accountIcon");
            Assert.Contains("#tv_menu_title \"Purchase history\"", screen);
            screen = phone.Do("tap \"Log out\"", "tap button");
            Assert.Contains("=== MainLandingPageActivity ===", screen);
        }

        [Fact]
        public void Cookie_choices_are_saved_and_sent_to_web_pages()
        {
            using var phone = Phone.Start();
            phone.LogIn();
            var screen = phone.Do("tap \"Let me choose\"");
            Assert.Contains("#tv_category_title \"Marketing\"", screen);
            Assert.Contains("Switch #switch_category [x] (disabled)", screen);

            // check switch_category turns on the first enabled category switch, the one asserted
            // above.
            phone.Do("check switch_category", "tap \"Save my choices\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close");
            screen = phone.Do("tap accountIcon", "tap \"Change cookie consent\"");
            Assert.Contains("Switch #switch_category [ ]", screen);

            screen = phone.Do("tap \"cookie policy\"");
            Assert.Contains("=== CookiesActivity ===", screen);
            // %2C is an encoded comma, so the web page receives categories 1 and 2 as the saved
            // consent.
            Assert.Contains("consentCategories=1%2C2&", screen);
        }

        [Fact]
        public void Mandatory_cookies_only_leaves_the_optional_categories_off()
        {
            using var phone = Phone.Start();
            phone.LogIn();
            phone.Do("tap \"Accept mandatory only\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close");
            var screen = phone.Do("tap accountIcon", "tap \"Change cookie consent\"");
            Assert.Contains("Switch #switch_category [x] (disabled)", screen);
            // Splitting on a marker gives one more piece than there are matches: two unchecked
            // switches give three pieces, so 3 - 1 = 2.
            Assert.Equal(2, screen.Split("Switch #switch_category [ ]").Length - 1);
        }

        [Fact]
        public void Maybe_later_puts_the_notification_prompt_off_for_a_month()
        {
            using var phone = Phone.Start();
            // The permission is denied before signing in so that the app has a reason to show its
            // own notification prompt.
            phone.Do("deny android.permission.POST_NOTIFICATIONS");
            Home(phone);
            // Leaving home and coming back, then waiting, brings the prompt up; the count checks
            // it appears exactly once, not stacked.
            var screen = phone.Do("tap More", "back", "wait 4000");
            Assert.Equal(1, screen.Split("#viewTitle \"Get instant delivery notifications\"").Length - 1);

            screen = phone.Do("tap \"Maybe later\"", "wait 4000");
            Assert.DoesNotContain("Get instant delivery notifications", screen);
            var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(phone.DataDirectory, "shared_prefs", "com.selvetor.droid_preferences.json")));
            // The reminder is stored as a string of DateTime ticks; it is parsed back and compared
            // by date only, so on 31 January the expected value is the last day of February.
            Assert.Equal(DateTime.Today.AddMonths(1), new DateTime(long.Parse(prefs["DeviceNotificationsReminder"].GetValue<string>())).Date);
        }

        [Fact]
        public void Service_messages_pop_up_until_closed_and_stay_in_the_message_centre()
        {
            // Not in a using block for the same reason as in the onboarding test: `again` takes
            // over and disposes the server.
            var phone = Phone.Start();
            phone.LogIn();
            var screen = phone.Do("tap \"Accept all\"", "tap btn_close");
            Assert.Contains("#tv_service_message_title \"Your delivery preferences\"", screen);
            Assert.Contains("#tv_service_message_title \"Last posting dates\"", screen);

            screen = phone.Do("tap btn_service_message_close", "tap btn_service_message_close", "tap iv_home_message_centre");
            Assert.Contains("=== MessageCentreActivity ===", screen);
            Assert.Contains("#text_view_title \"Planned maintenance\"", screen);
            // Skip(1) drops the text before the first unread marker, leaving one piece per marker;
            // Single asserts exactly one unread message.
            Assert.Single(screen.Split("#image_view_message_unread").Skip(1));

            using var again = phone.Restart();
            // After the restart only the onboarding is closed, and no service message pops up
            // because both were closed before.
            Assert.Contains("=== HomeMainMenuActivity ===", again.Do("tap btn_close"));
            Assert.DoesNotContain("tv_service_message_title", again.Screen);
        }

        [Fact]
        public void Help_shows_the_centre_hours_and_the_holiday_hours()
        {
            using var phone = Phone.Start();
            Home(phone);
            var screen = phone.Do("tap linear_layout_footer_more", "tap \"Help and support\"");
            Assert.Contains("=== HelpAndSupportActivity ===", screen);
            Assert.Contains("#tv_open_day_3 \"Monday to Friday: 8am to 6pm\"", screen);
            Assert.Contains("\"See Christmas opening hours\"", screen);

            screen = phone.Do("tap \"See Christmas opening hours\"");
            Assert.Contains("=== HelpOpeningHoursActivity ===", screen);
            // The dates are built from today with the "d MMM yyyy" format in the current culture,
            // so the seeded holiday hours must sit at fixed offsets from today.
            Assert.Contains($"\"{DateTime.Today.AddDays(7):d MMM yyyy}: Closed\"", screen);
            Assert.Contains($"\"{DateTime.Today.AddDays(6):d MMM yyyy}: 9am to 1pm\"", screen);
        }

        [Fact]
        public void A_required_update_is_scheduled_and_a_second_journey_asks_for_a_review()
        {
            // The test starts its own server so it can change the app configuration before the
            // phone first reads it; Phone.Start(server) then does not own it, and the server is
            // disposed after the phone.
            var server = Task.Run(() => StandInServer.StandInServer.StartAsync()).GetAwaiter().GetResult();
            lock (server.State.Lock)
            {
                // A minimum version this high makes the app treat its own version as out of date,
                // which is what schedules the update warning checked below.
                server.State.Data["shell"]["appConfig"]["MinimumAppVersion"] = "99.0.0";
            }
            using (var phone = Phone.Start(server))
            {
                Home(phone);
                // Opening "Set delivery preferences" twice counts as two journeys, which is what
                // makes the review prompt appear.
                var screen = phone.Do("tap \"Set delivery preferences\"", "back", "back", "tap \"Set delivery preferences\"", "wait 3000");
                Assert.Contains("#viewTitle \"Enjoying our app?\"", screen);
                Assert.Contains("=== AppFeedbackSurveyActivity ===", phone.Do("tap No"));

                using var db = new SQLite.SQLiteConnection(Path.Combine(phone.DataDirectory, "files", "selvetor.db3"));
                var schedule = db.Query<Library.SelveTor.Portable.Models.SqlLite.AppUpdatesSettingsModel>("select * from AppUpdatesSettingsModel").Single();
                // Comparing a tuple checks the repeat count and the warning date together: two
                // warnings, next one three days from today.
                Assert.Equal((2, DateTime.Today.AddDays(3)), (schedule.WarningRepeatCount, schedule.WarningDate));
                Assert.Equal(2, db.Query<Library.SelveTor.Portable.Models.SqlLite.StoryCompletionModel>("select * from StoryCompletionModel").Single().Count);
            }
            Task.Run(() => server.DisposeAsync().AsTask()).Wait();
        }

        [Fact]
        public void Push_messages_open_tracking_in_front_and_from_the_notification()
        {
            using var phone = Phone.Start();
            Home(phone);
            // The lock keeps the server's request handling from changing the data while it is
            // read.
            lock (phone.Server.State.Lock)
            {
                // Single asserts that signing in registered exactly one installation.
                var installation = phone.Server.State.Data["shell"]["installations"].AsObject().Single().Value;
                Assert.Equal(AnnGuid, installation["Tags"][0].GetValue<string>());
            }
            string push = $"push title=\"Out for delivery\" body=\"Arrives today\" key_1=CD234567896GB key_2={AnnGuid}";
            var screen = phone.Do(push);
            Assert.Contains("#viewTitle \"Out for delivery\"", screen);
            Assert.Contains("#text_view_mail_piece_id \"CD234567896GB\"", phone.Do("tap \"Out for delivery\""));

            // Four backs return to home; a push addressed to another id must produce no
            // notification.
            Assert.DoesNotContain("[notification]", phone.Do("back", "back", "back", "back", push.Replace(AnnGuid, "someone-else")));
            screen = phone.Do(push);
            // Sent again with the right id, the same push now shows as a system notification line,
            // which tap-notification 1 opens.
            Assert.Contains("[notification] Out for delivery - Arrives today", screen);
            screen = phone.Do("tap-notification 1");
            Assert.Contains("=== TrackAnItemResultActivity ===", screen);
            Assert.Contains("#text_view_mail_piece_id \"CD234567896GB\"", screen);
        }

        [Fact]
        public void Account_menu_opens_settings_legal_pages_and_sustainability()
        {
            using var phone = Phone.Start();
            Home(phone);
            var screen = phone.Do("tap linear_layout_footer_more", "tap Account", "tap Settings");
            Assert.Contains("=== SettingsActivity ===", screen);
            Assert.Contains("#tv_row_title \"Notifications\"", screen);

            screen = phone.Do("back", "tap \"Accessibility and legal\"", "tap \"App terms of use\"");
            Assert.Contains("=== TermsOfUseActivity ===", screen);
            // The legal page is a web page, so the check is on its address path rather than on its
            // text.
            Assert.Contains("/legal/terms-of-use?", screen);

            screen = phone.Do("back", "back", "tap Sustainability");
            Assert.Contains("#tv_title \"Lowest reported carbon footprint\"", screen);
        }

        [Fact]
        public void An_advert_with_promotions_opens_the_promotions_sheet()
        {
            using var phone = Phone.Start();
            Home(phone);
            // The promotion advert is on the carousel's second page, so one left swipe is needed
            // before tapping it.
            var screen = phone.Do("swipe viewPager left", "tap \"We'll collect from your door\"");
            Assert.Contains("#txt_title \"Parcel collection from your door\"", screen);
            Assert.Contains("\"Book a collection\"", screen);
            Assert.Contains("#txt_title \"No printer? No problem\"", phone.Do("tap btn_next"));
        }
    }
}
