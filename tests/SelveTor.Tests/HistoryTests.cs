/*
 * Drives the app end to end on a Phone harness through text commands such as tap, scroll, back and
 * push. Each command returns a text dump of the screen, which the tests search for widgets, texts
 * and intents. Each test starts its own phone and signs in through History, which clears the
 * start-up overlays and opens Purchase history. Results are checked in three places: the screen
 * dumps, files the app writes under the phone's data directory (label PDFs, paper receipts), and
 * the server's JSON state. That state is always read under the server's lock.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace SelveTor.Tests
{
    /// <summary>
    /// Purchase history on the phone, signed in as ann (four orders over two pages): orders, order
    /// details, labels and QR codes, collections, refunds, proof of posting, paper receipts and the
    /// other order links.
    /// </summary>
    public class HistoryTests
    {
        /// <summary>Signs in, closes what home shows over itself once, and opens Purchase history from the account slide-out menu.</summary>
        private static string History(Phone phone)
        {
            var screen = phone.LogIn();
            // Each pair is a marker to look for on the current screen and the view to tap when it
            // is there. The service-message close appears twice so that two stacked messages are
            // both dismissed. The checks run in order, and each tap replaces screen, so later
            // checks see what the previous tap revealed.
            foreach (var (shown, tap) in new[] { ("\"Accept all\"", "\"Accept all\""), ("=== OnboardingActivity ===", "btn_close"),
                ("#btn_service_message_close", "btn_service_message_close"), ("#btn_service_message_close", "btn_service_message_close") })
            {
                // When the marker is absent, the screen is kept unchanged and nothing is tapped.
                screen = screen.Contains(shown) ? phone.Do("tap " + tap) : screen;
            }
            // Purchase history is tapped directly when it is already on screen. Otherwise the
            // account icon is tapped first to open the slide-out menu.
            return phone.Do(screen.Contains("\"Purchase history\"") ? new[] { "tap \"Purchase history\"" } : new[] { "tap accountIcon", "tap \"Purchase history\"" });
        }

        /// <summary>
        /// The PDF bytes are decoded as Latin-1, which maps every byte to one character, so
        /// plain-text Contains checks can find strings inside the raw file.
        /// </summary>
        private static string Pdf(Phone phone, string name) => Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(phone.DataDirectory, "external", "cache", name)));

        /// <summary>
        /// Walks the server's "history" data by a slash-separated path. A segment that parses as an
        /// integer indexes an array, and any other segment reads an object key.
        /// </summary>
        private static string Stored(Phone phone, string path)
        {
            // This takes the same lock as LoginTests.Server, so the read cannot interleave with a
            // request the server is handling.
            lock (phone.Server.State.Lock)
            {
                var node = phone.Server.State.Data["history"];
                foreach (var key in path.Split('/'))
                {
                    node = int.TryParse(key, out int i) ? node[i] : node[key];
                }
                // Returns null when the final node is null, and the node's JSON text otherwise.
                return node?.ToString();
            }
        }

        [Fact]
        public void Purchase_history_shows_the_next_page_when_the_last_order_shows()
        {
            using var phone = Phone.Start();
            var screen = History(phone);
            // The first page shows the newest order but not order 0002, which only loads with the
            // next page.
            Assert.Contains("=== MyHistoryActivity ===", screen);
            Assert.Contains("#tv_reference_number \"PAY-5521-0004\"", screen);
            Assert.Contains("#tv_items_count \"1 item, 1 collection\"", screen);
            Assert.Contains("#button_4 \"Cancel collection\"", screen);
            Assert.DoesNotContain("PAY-5521-0002", screen);

            // Scrolling to the end loads the next page. It shows the older purchase, the drop-off
            // charge order and the list's footer message.
            screen = phone.Do("scroll recycler_view_order_history");
            Assert.Contains("#tv_total \"Purchased  •  £7.25\"", screen);
            Assert.Contains("#tv_items_count \"Post office drop off charge\"", screen);
            Assert.Contains("#tv_message \"All of the purchases you have made.\"", screen);

            // After the server's page size is set to 0, returning to the list from an order is
            // expected to show "Try again" instead of orders.
            LoginTests.Server(phone, d => d["history"]["pageSize"] = 0);
            Assert.Contains("\"Try again\"", phone.Do("tap \"PAY-5521-0003\"", "back"));
        }

        [Fact]
        public void Order_details_show_each_item_with_its_addresses_and_links()
        {
            using var phone = Phone.Start();
            History(phone);
            var screen = phone.Do("tap \"PAY-5521-0003\"");
            Assert.Contains("=== OrderHistoryResultActivity ===", screen);
            Assert.Contains("#tv_order_total \"Purchased • £6.34\"", screen);
            Assert.Contains("#tv_Subtitle \"Small parcel • Up to 1kg\"", screen);
            Assert.Contains("#tv_to_address \"Eve Green\\nFlat 3\\n9 Mill Lane\\nTestford\\nTE2 2AB\"", screen);
            Assert.Contains("#tv_supplementary_charge \"A supplement of £0.50 was paid for this item\"", screen);
            Assert.Contains("\"Request refund\"", screen);
        }

        [Fact]
        public void Labels_open_as_one_pdf_and_qr_codes_in_the_carousel_to_share()
        {
            using var phone = Phone.Start();
            History(phone);
            var screen = phone.Do("tap \"View labels\"");
            Assert.Contains("[intent] android.intent.action.CHOOSER android.intent.action.VIEW content://", screen);
            var pdf = Pdf(phone, "ShippingLabel.pdf");
            Assert.Contains("Shipment SH-1003-1", pdf);
            Assert.Contains("Shipment SH-1003-2", pdf);

            screen = phone.Do("tap \"View QR code\"");
            Assert.Contains("#title_name \"Dan Brown\"", screen);
            Assert.Contains("#title_postcode \"OT5 5PR\"", screen);
            // Sharing a QR code produces a PNG named after its shipment identifier.
            Assert.Contains("[share] SH-1004-1: SH-1004-1.png", phone.Do("tap imageview_share"));
        }

        [Fact]
        public void A_collection_is_amended_on_the_web_added_to_the_calendar_and_cancelled()
        {
            using var phone = Phone.Start();
            History(phone);
            var screen = phone.Do("tap \"amend collection\"");
            Assert.Contains("=== TransactionHistoryHybridActivity ===", screen);
            // Amending opens a hybrid web screen whose URL carries the transaction id.
            Assert.Contains("/hybrid/collection/amend?transactionId=T-1004", screen);
            Assert.Contains("title=\"Amend collection\"", screen);
            // The first day link on the amend page is taken from the screen dump and then
            // followed, so the test does not depend on which days the server offers.
            var day = Regex.Match(screen, "link \"([^\"]+)\" /hybrid/collection/amend/").Groups[1].Value;
            Assert.Contains("title=\"Collection amended\"", phone.Do($"link \"{day}\""));
            // The first back returns to the amend page, and the second leaves the web screen for
            // the history list.
            Assert.Contains("title=\"Amend collection\"", phone.Do("back"));
            Assert.Contains("=== MyHistoryActivity ===", phone.Do("back"));

            screen = phone.Do("tap \"PAY-5521-0004\"", "tap \"Add to calendar\"");
            Assert.Contains("[intent] android.intent.action.INSERT content://com.android.calendar/events", screen);

            screen = phone.Do("tap \"Cancel collection\"");
            Assert.Contains("#viewMessage \"You will still be able to post your item at a Post Office or a postbox.\"", screen);
            screen = phone.Do("tap Confirm");
            Assert.Contains("#tv_status \"Collection cancelled\"", screen);
            Assert.Contains("#viewMessage \"Your collection has been cancelled.\"", screen);
            // The cancellation must reach the server: the first transaction's first collection is
            // now stored as "Cancelled".
            Assert.Equal("Cancelled", Stored(phone, "transactions/ann@example.com/0/Collections/0/CollectionStatus"));
        }

        [Fact]
        public void A_refund_is_asked_for_with_a_reason_and_the_order_keeps_its_other_label()
        {
            using var phone = Phone.Start();
            History(phone);
            var screen = phone.Do("tap \"PAY-5521-0003\"", "tap \"Request refund\"");
            // The submit button stays disabled until a reason is chosen.
            Assert.Contains("#button_print_avery_submit \"Request refund\" (disabled)", screen);

            screen = phone.Do("tap et_order_refund_reason", "select numberPicker 1", "tap Done");
            Assert.Contains("#et_order_refund_reason \"I chose the wrong service\"", screen);
            screen = phone.Do("tap button_print_avery_submit");
            Assert.Contains("#viewTitle \"Refund requested\"", screen);
            Assert.Contains("#tv_status \"Refund requested. Your refund will", screen);
            Assert.Equal("WRONG_SERVICE", Stored(phone, "transactions/ann@example.com/1/Shipments/1/Payment/Refunds/0/ReasonCode"));

            // After the refund, the order's label PDF holds only the shipment that was not
            // refunded.
            phone.Do("tap OK", "back", "tap \"View label\"");
            var pdf = Pdf(phone, "ShippingLabel.pdf");
            Assert.Contains("Shipment SH-1003-1", pdf);
            Assert.DoesNotContain("SH-1003-2", pdf);
        }

        [Fact]
        public void A_proof_of_posting_message_opens_the_certificate_then_the_list_of_postings_as_the_guide_does()
        {
            using var phone = Phone.Start();
            History(phone);
            // A push message is delivered and its toast tapped. The two keys are passed as the
            // message's data.
            var screen = phone.Do("push title=Posted \"body=Your certificate is ready\" key_1=IND100310031-EVTPC key_2=5b8f0a52-0001-4c1e-9b1a-000000000001",
                "tap viewToast");
            Assert.Contains("=== ProofOfPostingTemporaryActivity ===", screen);
            Assert.Contains("#bt_track \"Track\"", screen);
            // The certificate PDF carries the label data in the same pipe-separated form that
            // BarcodeHelper produces.
            Assert.Contains("Label data SV1|IND100310031|TE11ST|20250529", Pdf(phone, "SelveTor certificate of posting IND100310031"));

            screen = phone.Do("back");
            Assert.Contains("=== ProofOfPostageLandingPageActivity ===", screen);
            Assert.Contains("#tv_reference \"TT100210025GB\"", screen);
            // Deleting the top posting leaves the next one first in the list.
            screen = phone.Do("tap tv_delete_entry", "tap Delete");
            Assert.Contains("#tv_reference \"IND100310031\"", screen);
            Assert.DoesNotContain("TT100210025GB", screen);

            // The same landing page is also reached from the proof-of-posting guide, two pages in,
            // through its Get started button.
            screen = phone.Do("tap text_view_footer_more", "tap \"Help and support\"", "tap linear_layout_hiw", "tap \"Proof of posting\"", "swipe viewpager left", "swipe viewpager left");
            Assert.Contains("#text_intro_layout_title \"Track what you have sent\"", screen);
            Assert.Contains("=== ProofOfPostageLandingPageActivity ===", phone.Do("tap buttonGetStarted"));
        }

        [Fact]
        public void A_paper_receipt_is_photographed_named_kept_and_deleted_on_the_tab_asked_to_show_first()
        {
            using var phone = Phone.Start();
            string photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            History(phone);
            // The extra asks the history screen to open on the proof-of-posting tab. The picked
            // file is then added as a paper receipt and saved under the typed name.
            var screen = phone.Do("start MyHistoryActivity KeyShowProofOfPostageTabFirst=true", $"pick {photo}", "tap button_add_new_paper_receipt", "type et_receipt_name \"Birthday card\"", "tap button_save_receipt");
            Assert.Contains("#viewMessage \"Your image has been saved\"", screen);
            Assert.Contains("#tv_receipt_name \"Birthday card\"", screen);
            string folder = Path.Combine(phone.DataDirectory, "files", "paper_receipts");
            // Saving writes exactly one file into the app's paper_receipts folder, and deleting
            // the receipt removes it again.
            Assert.Single(Directory.GetFiles(folder));

            screen = phone.Do("tap OK", "tap \"Birthday card\"", "tap tv_delete", "tap Delete");
            Assert.Contains("#viewMessage \"Your image has been deleted\"", screen);
            Assert.Contains("#tv_no_paper_receipts \"You have no paper receipts saved.\"", screen);
            Assert.Empty(Directory.GetFiles(folder));
            File.Delete(photo);
        }

        [Fact]
        public void An_order_links_to_sending_a_similar_item_tracking_it_and_the_nearest_drop_off()
        {
            using var phone = Phone.Start();
            History(phone);
            Assert.Contains("=== DropOffActivity ===", phone.Do("tap \"Find nearest drop off\""));
            Assert.Contains("=== ServicesNearYouActivity ===", phone.Do("tap button_find_nearest_drop_off"));

            var screen = phone.Do("back", "back", "scroll recycler_view_order_history", "tap \"Send similar item\"");
            Assert.Contains("=== SendItemHybridActivity ===", screen);
            screen = phone.Do("back", "scroll recycler_view_order_history", "tap \"Track this item\"");
            Assert.Contains("#tv_tracking_number_value \"TT100210025GB\"", screen);
        }
    }
}
