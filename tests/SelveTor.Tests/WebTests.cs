/*
 * Runs the send hub, its guide and the web journeys on a phone whose pages come from the test
 * server. The screen text shows each page's title, links and content. The tests follow links, post
 * page messages to the app, and check which screen opens, what the server saved under its lock,
 * and what leaves the app as a [browser] or [intent] line. Home signs in and clears the start
 * screens. SendHub then opens Send from the footer and closes its guide, so later steps start on
 * the hub. WebRulesTests checks the address helpers without a phone.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SelveTor.Tests
{
    /// <summary>
    /// The send hub, its how-it-works guide and the web journeys on the phone: pages the stand-in web view loads from the
    /// server, the events they post to the app and the links that leave it.
    /// </summary>
    public class WebTests
    {
        /// <summary>
        /// Signs in, accepts all cookies, and closes the next screen and two service messages
        /// before running the caller's steps on home.
        /// </summary>
        private static string Home(Phone phone, params string[] then)
        {
            phone.LogIn();
            return phone.Do(new[] { "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close" }
                .Concat(then).ToArray());
        }

        /// <summary>
        /// Opens Send from the footer and closes its first-visit guide with btn_close before the
        /// caller's steps.
        /// </summary>
        private static string SendHub(Phone phone, params string[] then) =>
            Home(phone, new[] { "tap linear_layout_footer_send", "tap btn_close" }.Concat(then).ToArray());

        [Fact]
        public void Send_hub_from_the_footer_opens_sending_the_basket_returns_and_collections()
        {
            using var phone = Phone.Start();
            var screen = SendHub(phone);
            Assert.Contains("=== SendAnItemActivity ===", screen);
            Assert.Contains("#tv_title \"Return an item\"", screen);
            // With no active competition, the hub shows no competition image.
            Assert.DoesNotContain("#iv_send_item_image", screen);

            // The right toolbar icon opens the basket page; its address carries the app flag, and
            // it shows the empty basket message.
            screen = phone.Do("tap iv_right");
            Assert.Contains("=== SendItemHybridActivity ===", screen);
            Assert.Contains("/hybrid/basket?rmapp=true", screen);
            Assert.Contains("\"Your basket is empty.\"", screen);

            // Each return to the hub waits before the next tap.
            screen = phone.Do("back", "wait 1000", "tap \"Return an item\"");
            Assert.Contains("=== ReturnAnItemActivity ===", screen);
            Assert.Contains("#tv_toolbar_title \"Return an item\"", screen);

            screen = phone.Do("back", "wait 1000", "tap \"Arrange a collection\"");
            Assert.Contains("=== ConsumerCollectionsHybridActivity ===", screen);
            Assert.Contains("#tv_toolbar_title \"Arrange collection\"", screen);
            // The collection page names the signed-in account, so the login carries into the web
            // page.
            Assert.Contains("\"Signed in as ann@example.com. When shall we collect?\"", screen);
        }

        [Fact]
        public void Send_hub_shows_the_hosted_competition_image_whose_answer_opens_the_first_competition_link()
        {
            // Starts a separate server and waits on it from sync code, so its data can be changed
            // before the phone first loads the config.
            var server = Task.Run(() => StandInServer.StandInServer.StartAsync()).GetAwaiter().GetResult();
            try
            {
                lock (server.State.Lock)
                {
                    // Turns the competition on and sets its setting to two addresses separated by
                    // a pipe.
                    server.State.Data["shell"]["hostedConfig"]["Theme"]["Competition"]["IsActive"] = true;
                    server.State.Data["shell"]["appConfig"]["LorviTraGeneralSettings"]["RmHostedAppConfigCompetitionUrl"] =
                        "https://social.example.org/found-him | https://short.example.org/found-him";
                }
                using var phone = Phone.Start(server);
                var screen = SendHub(phone);
                Assert.Contains("ImageView #iv_send_item_image", screen);

                // Tapping the image and submitting opens only the first of the two addresses in
                // the browser.
                screen = phone.Do("tap iv_send_item_image", "tap \"Submit answer\"");
                Assert.Contains("[browser] https://social.example.org/found-him", screen);
            }
            finally
            {
                // Disposes the server in finally so it stops even when an assertion fails; the
                // phone has already been disposed at the end of the try block.
                Task.Run(() => server.DisposeAsync().AsTask()).Wait();
            }
        }

        [Fact]
        public void How_it_works_opens_on_the_first_visit_and_pages_through_to_get_started()
        {
            using var phone = Phone.Start();
            // Uses Home rather than SendHub, so the guide that SendHub would close stays open.
            var screen = Home(phone, "tap linear_layout_footer_send");
            Assert.Contains("=== SendAnItemPreviewActivity ===", screen);
            Assert.Contains("\"Buy postage in minutes\"", screen);

            // Three Next taps reach the last page, where Next is replaced by Get started.
            screen = phone.Do("tap btn_next", "wait 1000", "tap btn_next", "wait 1000", "tap btn_next");
            Assert.Contains("\"Add proof of posting\"", screen);
            Assert.Contains("#btn_start \"Get started\"", screen);
            Assert.DoesNotContain("#btn_next", screen);

            // After Get started, going home and back to Send opens the hub directly, showing the
            // guide counts as seen.
            screen = phone.Do("tap btn_start", "tap linear_layout_footer_home", "wait 1000", "tap linear_layout_footer_send");
            Assert.Contains("=== SendAnItemActivity ===", screen);

            // The hub's footer link reopens the guide on demand.
            screen = phone.Do("tap tv_footer_preview");
            Assert.Contains("=== SendAnItemPreviewActivity ===", screen);
        }

        [Fact]
        public void Send_journey_buys_postage_in_the_web_view_and_tracks_the_item()
        {
            using var phone = Phone.Start();
            var screen = SendHub(phone, "tap \"Send an item\"");
            // The send page's address carries both the channel and app flags, and the page shows
            // it is signed in as the account.
            Assert.Contains("/hybrid/send/youritem?channel=app&rmapp=true", screen);
            Assert.Contains("\"Signed in as ann@example.com.\"", screen);

            // Following a link and pressing back returns to the first page's title, so back moves
            // through the web history before leaving the screen.
            screen = phone.Do("link \"Small parcel\"", "back");
            Assert.Contains("title=\"Send an item\"", screen);

            // Size, service and checkout are chosen in turn, and the chosen price carries through
            // to the payment page.
            screen = phone.Do("link \"Small parcel\"", "link \"Tracked 48 £3.39\"", "link Checkout");
            Assert.Contains("\"To pay: £3.39\"", screen);

            // Paying shows the thank-you page with the new tracking number, and the server holds
            // an order for the account with the total as a decimal.
            screen = phone.Do("link \"Pay now\"");
            Assert.Contains("title=\"Thank you\"", screen);
            Assert.Contains("\"Small parcel, Tracked 48: SE000010011GB\"", screen);
            lock (phone.Server.State.Lock)
            {
                var order = phone.Server.State.Data["web"]["orders"][0];
                Assert.Equal("ann@example.com", order["Owner"].GetValue<string>());
                Assert.Equal(3.39m, order["Total"].GetValue<decimal>());
            }

            // The labels link opens the server's PDF in the browser, not the web view. The email
            // link leaves through a chooser for a mailto intent, with the order reference as the
            // subject.
            Assert.Contains("[browser] " + phone.Server.BaseUrl + "/hybrid/labels/SO100001.pdf", phone.Do("link \"Print your labels\""));
            Assert.Contains("[intent] android.intent.action.CHOOSER android.intent.action.SENDTO mailto:orders@selvetor.example?subject=SO100001",
                phone.Do("link \"Questions? Email us\""));

            // The track link hands the new number to the native result page.
            screen = phone.Do("link \"Track this item\"");
            Assert.Contains("=== TrackAnItemResultActivity ===", screen);
            Assert.Contains("#text_view_mail_piece_id \"SE000010011GB\"", screen);
            Assert.Contains("#text_view_status_description \"We're expecting it\"", screen);

            // The order shows in history under its reference, with its service and tracking
            // number.
            screen = phone.Do("start MyHistoryActivity", "tap SO100001");
            Assert.Contains("#tv_Title \"Tracked 48\"", screen);
            Assert.Contains("#tv_tracking_number \"SE000010011GB\"", screen);
        }

        [Fact]
        public void Pay_a_fee_finds_the_fee_by_its_reference_and_pays_it()
        {
            using var phone = Phone.Start();
            var screen = Home(phone, "tap linear_layout_footer_more", "tap \"Pay a fee\"");
            Assert.Contains("=== PayAFeeHybridActivity ===", screen);
            // The page opens with a form that takes the fee reference in its address.
            Assert.Contains("form /hybrid/pay-a-fee?reference=", screen);

            // The lower-case reference still finds the fee, which later shows in upper case.
            screen = phone.Do("link /hybrid/pay-a-fee?reference=fee123456");
            Assert.Contains("\"Customs charge: £8.00\"", screen);

            // Paying marks the fee as paid on the server under its upper-case reference.
            screen = phone.Do("link \"Pay now\"");
            Assert.Contains("\"The fee for FEE123456 is paid. We'll deliver your item.\"", screen);
            lock (phone.Server.State.Lock)
            {
                Assert.True(phone.Server.State.Data["web"]["fees"]["FEE123456"]["Paid"].GetValue<bool>());
            }

            // The page's home link returns to the native home screen.
            Assert.Contains("=== HomeMainMenuActivity ===", phone.Do("link \"Back to home\""));
        }

        [Fact]
        public void Account_menu_opens_the_feedback_survey_and_the_legal_pages()
        {
            using var phone = Phone.Start();
            var screen = Home(phone, "tap linear_layout_footer_more", "tap Account", "tap Feedback");
            Assert.Contains("=== SurveyActivity ===", screen);
            Assert.Contains("#tv_toolbar_title \"Feedback\"", screen);
            // A rating link posts feedback, and the server stores the rating as a number.
            Assert.Contains("title=\"Thank you for your feedback\"", phone.Do("link \"4 out of 5\""));
            lock (phone.Server.State.Lock)
            {
                Assert.Equal(4, phone.Server.State.Data["web"]["feedback"][0]["Rating"].GetValue<int>());
            }

            // The terms page opens with a close button and no footer.
            screen = phone.Do("back", "wait 1000", "tap \"Accessibility and legal\"", "tap \"App terms of use\"");
            Assert.Contains("=== TermsOfUseActivity ===", screen);
            Assert.Contains("#iv_left desc=\"CloseButton\"", screen);
            Assert.DoesNotContain("footer", screen);

            // Closing the terms page returns to the legal menu, from which the accessibility
            // statement opens.
            screen = phone.Do("tap iv_left", "wait 1000", "tap Accessibility");
            Assert.Contains("=== AccessibilityActivity ===", screen);
            Assert.Contains("title=\"Accessibility statement\"", screen);
        }

        [Fact]
        public void A_collection_booked_in_the_app_opens_from_its_link_and_new_windows_stay_or_ask()
        {
            using var phone = Phone.Start();
            var screen = SendHub(phone, "tap \"Arrange a collection\"");
            // Takes the day offered by the first booking link on the page, so the test does not
            // depend on a fixed date.
            var day = Regex.Match(screen, "link \"([^\"]+)\" /hybrid/collection/book").Groups[1].Value;
            // A help link on the app's own site stays in the app.
            Assert.Contains("title=\"Cancelling a collection\"", phone.Do("link \"Cancelling a collection\""));
            // A link to another site asks first, and Continue sends it to the browser.
            Assert.Contains("[browser] https://couriers.example.org/compare", phone.Do("back", "link \"Compare couriers\"", "tap Continue"));

            // Booking that day creates collection CC500001, which then shows in history.
            screen = phone.Do($"link \"{day}\"");
            Assert.Contains("title=\"Collection CC500001\"", screen);
            Assert.Contains("#tv_reference_number \"CC500001\"", phone.Do("start MyHistoryActivity"));

            // Opened through the splash screen, a link with a collection id goes to that
            // collection's page, whereas the bare collection link in StartTests stays on the
            // landing page.
            screen = phone.Do("start SplashActivity data=https://www.selvetor.example/collection?id=CC500001");
            Assert.Contains("=== ViewCollectionsHybridActivity ===", screen);
            Assert.Contains("#tv_toolbar_title \"Collection\"", screen);
            Assert.Contains("\"Collection on ", screen);
        }

        [Fact]
        public void Page_events_lock_navigation_find_services_and_close_the_journey()
        {
            using var phone = Phone.Start();
            SendHub(phone, "tap \"Send an item\"");

            // DisableNavigation hides the back button and footer and disables the basket, and the
            // back key then leaves the screen where it is.
            var screen = phone.Do("post-message DisableNavigation", "back");
            Assert.Contains("=== SendItemHybridActivity ===", screen);
            Assert.DoesNotContain("#iv_left", screen);
            Assert.Contains("#iv_right desc=\"Basket\" (disabled)", screen);
            Assert.DoesNotContain("#linear_layout_footer_home", screen);

            // EnableNavigation brings back the back button and the footer.
            screen = phone.Do("post-message EnableNavigation");
            Assert.Contains("#iv_left desc=\"BackButton\"", screen);
            Assert.Contains("#linear_layout_footer_home", screen);

            // A services message with a postcode after the underscore opens the nearby services
            // list for that postcode.
            screen = phone.Do("post-message ServicesNearYou_TE1 1AA");
            Assert.Contains("=== ServicesNearYouActivity ===", screen);
            Assert.Contains("#tv_name \"Testford Post Office\"", screen);

            // CloseJourneyCompleteStart ends the journey and returns to the hub.
            screen = phone.Do("back", "post-message CloseJourneyCompleteStart");
            Assert.Contains("=== SendAnItemActivity ===", screen);
        }

        [Fact]
        public void A_guests_shop_page_keeps_its_own_links_in_the_app_and_asks_before_other_sites()
        {
            using var phone = Phone.Start();
            // Takes the guest route to the stamp shop without opening Track.
            var screen = phone.Do("tap \"Continue as guest\"", "tap Agree", "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close",
                "tap btn_service_message_close", "tap Stamps", "tap \"Browse stamps\"");
            Assert.Contains("=== StampsShopWebViewActivity ===", screen);
            Assert.DoesNotContain("footer", screen);

            // A link to another site asks before leaving, and Cancel keeps the app open with no
            // browser line.
            screen = phone.Do("link \"Collectors' stamps\"");
            Assert.Contains("\"Leave the SelveTor app\"", screen);
            Assert.DoesNotContain("[browser]", phone.Do("tap Cancel"));

            screen = phone.Do("link \"Collectors' stamps\"", "tap Continue");
            Assert.Contains("[browser] https://collect.example.org/stamps", screen);

            // A link on the shop's own site opens in the web view without reaching the browser.
            screen = phone.Do("link \"Barcoded stamps\"");
            Assert.Contains("title=\"Barcoded stamps\"", screen);
            Assert.DoesNotContain("[browser]", screen);
        }
    }

    /// <summary>The rules the web pages' addresses follow.</summary>
    public class WebRulesTests
    {
        /// <summary>
        /// The flag is joined with ? or &amp; as the address needs and is never added twice; empty
        /// and null addresses come back unchanged.
        /// </summary>
        [Theory]
        [InlineData("https://site.example/page", "https://site.example/page?rmapp=true")]
        [InlineData("https://site.example/page?a=1", "https://site.example/page?a=1&rmapp=true")]
        [InlineData("https://site.example/page?rmapp=true", "https://site.example/page?rmapp=true")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void The_app_flag_is_added_once(string url, string expected)
        {
            Assert.Equal(expected, Library.SelveTor.Portable.Network.HelperNetwork.UrlHelper.AppendRmAppFlagToUrl(url));
        }

        [Theory]
        [InlineData("help/contact-us", true, false)]
        [InlineData("international/customs", true, true)]
        [InlineData("https://moving.example.org/checklist", false, false)]
        [InlineData(null, false, false)]
        public void Only_the_apps_own_site_gets_the_app_consent_and_cloud_parameters(string page, bool own, bool international)
        {
            // Relative pages are built on the app's base address, while full addresses and null
            // are used as given.
            var url = page == null || page.StartsWith("https:") ? page : Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.Page(page);
            // Only pages on the app's own site need the app, consent and cloud id parameters. The
            // customs page is also the one marked as the international services address.
            Assert.Equal(own, Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.IsRMAppParamRequired(url));
            Assert.Equal(own, Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.IsConsentParamRequired(url));
            Assert.Equal(own, Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.IsAdobeCloudIdParamRequired(url));
            Assert.Equal(international, Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.IsInternationalDistributionServicesUrl(url));
        }

        /// <summary>
        /// The external- prefix is removed to leave the https address; an address without it, and
        /// null, are returned unchanged.
        /// </summary>
        [Theory]
        [InlineData("external-https://shop.example.org/a", "https://shop.example.org/a")]
        [InlineData("https://shop.example.org/a", "https://shop.example.org/a")]
        [InlineData(null, null)]
        public void Links_marked_external_become_https(string url, string expected)
        {
            Assert.Equal(expected, Library.SelveTor.Portable.Network.ApiUrls.BaseUrl.RemoveExternalHttpsPrefix(url));
        }
    }
}
