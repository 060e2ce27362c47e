/*
 * Drives the app through a Phone with scripted commands such as tap, type, scroll, swipe, scan,
 * back and wait, and asserts on the screen text each call returns. Two helpers build the guest and
 * signed-in routes to tracking. A third reads the server's saved history for the account under the
 * state lock, so a test can check what the app sent. Several tests first edit server data through
 * LoginTests.Server. Some sleep or poll, because a list page or an account sync shows up only
 * after the command has returned.
 */
using System.Text.Json.Nodes;

namespace SelveTor.Tests
{
    /// <summary>
    /// Tracking on the phone: the signed-in list, tracking by number, the result and its proof of
    /// delivery, deleting, untracked items, guests, scanning, documents and the guide.
    /// </summary>
    public class TrackingTests
    {
        /// <summary>
        /// Covers the guest route from the landing page: agree, accept all cookies, close the next
        /// screen and two service messages, then open Track. The caller's commands are appended
        /// after these.
        /// </summary>
        private static string[] Guest(params string[] then) =>
            new[] { "tap \"Continue as guest\"", "tap Agree", "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close",
                "tap btn_service_message_close", "tap Track" }.Concat(then).ToArray();

        /// <summary>Signs in as Ann and opens her tracked items (the guide is closed).</summary>
        private static string SignedIn(Phone phone, params string[] then)
        {
            // Logs in first, then runs the same closing steps as the guest route and also closes
            // the tracking guide with buttonClose; the guide test below therefore does not use
            // this helper.
            phone.LogIn();
            return phone.Do(new[] { "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close",
                "tap Track", "tap buttonClose" }.Concat(then).ToArray());
        }

        private static string[] History(Phone phone)
        {
            // Takes the server state's lock, since the app's requests change that data while the
            // test reads it.
            lock (phone.Server.State.Lock)
            {
                // Returns the MailPieceId of each entry in the account's saved history, in stored
                // order.
                return phone.Server.State.Data["tracking"]["history"]["ann@example.com"].AsArray().Select(x => x["MailPieceId"].GetValue<string>()).ToArray();
            }
        }

        [Fact]
        public void Signed_in_list_shows_five_items_then_loads_the_rest()
        {
            using var phone = Phone.Start();
            // On the first page the named item and its estimate show, while NP789012341GB is
            // absent because it lies beyond the first five items.
            var screen = SignedIn(phone);
            Assert.Contains("=== TrackAnItemActivity ===", screen);
            Assert.Contains("#text_view_id_or_name \"Birthday books\"", screen);
            Assert.Contains("#text_view_delivery_estimate \"Expected tomorrow, 9:00am - 11:00am\"", screen);
            Assert.DoesNotContain("NP789012341GB", screen);

            // Scrolling to the end starts loading the next page, and the sleep gives that load
            // time before the screen is read.
            phone.Do("scroll recycler_view_main");
            Thread.Sleep(3500);
            // The returned text must list the later items both by number and by alias.
            screen = phone.Do("screen", "tap ll_view_track_an_item_card");
            Assert.Contains("#text_view_id_or_name \"NP789012341GB\"", screen);
            Assert.Contains("#text_view_id_or_name \"Novels\"", screen);
        }

        [Fact]
        public void Tracking_a_number_opens_its_result_and_keeps_it_in_the_list()
        {
            using var phone = Phone.Start();
            // The number is typed in lower case with spaces; the result shows it in upper case
            // without spaces.
            var screen = SignedIn(phone, "type et_tracking_number \"pa 111111116 gb\"", "tap button_track");
            Assert.Contains("=== TrackAnItemResultActivity ===", screen);
            Assert.Contains("#text_view_mail_piece_id \"PA111111116GB\"", screen);
            Assert.Contains("#text_view_status_description \"Your document is on its way\"", screen);
            // The server history then holds the number, so tracking also saved it to the account.
            Assert.Contains("PA111111116GB", History(phone));
        }

        [Fact]
        public void Result_names_the_item_and_shows_its_status_and_options()
        {
            using var phone = Phone.Start();
            var screen = SignedIn(phone, "type et_tracking_number CD234567896GB", "tap button_track");
            Assert.Contains("Your estimated delivery window is 9:00am - 11:00am.", screen);
            Assert.Contains("\"Change delivery options\"", screen);
            Assert.Contains("#tv_event_name \"Item received\"", screen);

            // Renaming happens on the result page: the alias is typed and then submitted with the
            // keyboard action.
            screen = phone.Do("tap relative_layout_alias", "type edit_text_alias \"Seeds\"", "action edit_text_alias");
            Assert.Contains("#text_view_alias \"Seeds\"", screen);
            // The step icon opens a dialog titled with the item's current stage.
            screen = phone.Do("tap iv_track_steps");
            Assert.Contains("#tv_track_an_item_status_dialog_title \"On its way\"", screen);
            // After closing the dialog and going back, the list row shows the new alias, so the
            // rename reached the list.
            screen = phone.Do("tap btn_track_an_item_status_dialog_close", "back");
            Assert.Contains("#text_view_id_or_name \"Seeds\"", screen);
        }

        [Fact]
        public void Guest_sees_proof_of_delivery_after_the_postcode_check()
        {
            using var phone = Phone.Start();
            // The safe place photo can't be decoded: the rows show without it.
            LoginTests.Server(phone, d => d["mailPieces"]["AB123456785GB"]["SafePlace"]["Image"] = "bm90IGFuIGltYWdl");
            // Asking for proof of delivery as a guest first requires the postcode, and the first
            // postcode given is wrong.
            var screen = phone.Do(Guest("type et_tracking_number AB123456785GB", "tap button_track", "tap \"Proof of delivery\"",
                "type postcodeTextInputEditTextpcl \"SW1A 1AA\"", "tap btn_verify"));
            Assert.Contains("\"Incorrect postcode\"", screen);
            // One wrong try leaves two, so three tries are allowed in all.
            Assert.Contains("You have 2 attempts left.", screen);

            // After dismissing the error and waiting, the right postcode is entered and proof of
            // delivery is opened again, now with the signature and safe place rows.
            screen = phone.Do("tap OK", "wait 1500", "type postcodeTextInputEditTextpcl \"N1 9GU\"", "tap btn_verify", "tap \"Proof of delivery\"");
            Assert.Contains("#tv_proofs_title \"Signature\"", screen);
            Assert.Contains("#tv_proofs_text \"J SMITH\"", screen);
            Assert.Contains("#tv_proofs_text \"Porch\"", screen);
            // The card is shared half a second (real time) after its signature page has drawn: during the tap or just after.
            Assert.Contains("[share] AB123456785GB: AB123456785GB.png", phone.Do("tap iv_share") + phone.Do("wait 1000"));
        }

        [Fact]
        public void Items_are_deleted_from_the_delete_page_and_by_swiping()
        {
            using var phone = Phone.Start();
            // On the delete page the box is ticked and the deletion confirmed; the item must leave
            // both the screen and the server history.
            var screen = SignedIn(phone, "tap tv_delete", "check checkbox", "tap btn_delete");
            Assert.DoesNotContain("NP789012341GB", screen);
            Assert.DoesNotContain("NP789012341GB", History(phone));

            // Swiping a row left shows a Delete action, and confirming it removes that row from
            // the screen and from the server.
            screen = phone.Do("swipe linear_layout_recently_results_root left", "tap Delete");
            Assert.DoesNotContain("\"LM678901230GB\"", screen);
            Assert.DoesNotContain("LM678901230GB", History(phone));
        }

        [Fact]
        public void Untracked_item_is_kept_on_the_phone_with_its_name()
        {
            using var phone = Phone.Start();
            // Removes the first two saved items on the server before tracking, leaving the count
            // that the later load-more check relies on.
            LoginTests.Server(phone, d => { var history = d["tracking"]["history"]["ann@example.com"].AsArray(); history.RemoveAt(0); history.RemoveAt(0); });
            // This number gets an untracked answer, so the app opens the page that keeps the item
            // on the phone instead of the normal result.
            var screen = SignedIn(phone, "type et_tracking_number FC100000001GB", "tap button_track");
            Assert.Contains("=== TrackAnItemSqlResultActivity ===", screen);
            Assert.Contains("\"Untracked service\"", screen);

            // The name is set from the alias icon and submitted with the keyboard action; going
            // back shows it on the list row.
            screen = phone.Do("tap iv_alias", "type et_alias \"Birthday card\"", "action et_alias", "back");
            Assert.Contains("=== TrackAnItemActivity ===", screen);
            Assert.Contains("#text_view_id_or_name \"Birthday card\"", screen);

            // With five tracked items online, the one kept on the phone is the sixth: more can be loaded.
            phone.Do("scroll recycler_view_main");
            // Waits for the next page to load before reading the screen.
            Thread.Sleep(3500);
            Assert.Contains("\"Load more tracked items\"", phone.Do("screen"));
        }

        [Fact]
        public void Guest_tracks_five_items_a_day()
        {
            using var phone = Phone.Start();
            var screen = phone.Do(Guest("type et_tracking_number CD234567896GB", "tap button_track"));
            Assert.Contains("#text_view_mail_piece_id \"CD234567896GB\"", screen);
            // Together with the first number, these four make five items tracked as a guest, and
            // each must show on its result.
            foreach (var number in new[] { "EF345678907GB", "GH456789018GB", "JK567890129GB", "LM678901230GB" })
            {
                // Each round goes back to the tracking page and waits before typing the next
                // number.
                screen = phone.Do("back", "wait 1500", $"type et_tracking_number {number}", "tap button_track");
                Assert.Contains($"#text_view_mail_piece_id \"{number}\"", screen);
            }
            // A sixth number on the same day is refused with the daily limit message, even though
            // AB123456785GB is itself valid.
            screen = phone.Do("back", "wait 1500", "type et_tracking_number AB123456785GB", "tap button_track");
            Assert.Contains("\"You have used all of your attempts today\"", screen);
        }

        [Fact]
        public void Guest_number_is_tracked_for_the_account_after_logging_in()
        {
            using var phone = Phone.Start();
            // A guest tracks a number, then backs out twice before logging in.
            phone.Do(Guest("type et_tracking_number PA222222227GB", "tap button_track", "back", "back"));
            phone.Do("tap btn_login", "type text_input_email_edit ann@example.com", "type text_input_password_edit Passw0rd!",
                "tap activity_login_button_login", "tap \"Maybe later\"");
            // Polls up to 20 times, 100 ms apart, re-reading the screen each time, because the
            // guest number reaches the account some while after the login steps return.
            for (int i = 0; i < 20 && !History(phone).Contains("PA222222227GB"); i++)
            {
                Thread.Sleep(100);
                phone.Do("screen");
            }
            // Fails if roughly two seconds of polling end without the number arriving.
            Assert.Contains("PA222222227GB", History(phone));
        }

        [Fact]
        public void Scanned_label_is_tracked_and_read_receipt_fills_the_field()
        {
            using var phone = Phone.Start();
            // The scanned text is a whole label: the number inside it is extracted and tracked at
            // once.
            var screen = phone.Do(Guest("tap iv_camera", "tap \"Scan barcode\"", "scan JGB 62 000 CD234567896GB 0100 M11AE"));
            Assert.Contains("#text_view_mail_piece_id \"CD234567896GB\"", screen);

            // Reading a receipt only fills the number field; it does not start tracking.
            screen = phone.Do("back", "tap iv_camera", "tap \"Read tracking number\"", "scan Posted today AB123456785GB thank you");
            Assert.Contains("#et_tracking_number \"AB123456785GB\"", screen);
        }

        [Fact]
        public void Passport_application_lists_its_documents_after_the_postcode()
        {
            using var phone = Phone.Start();
            // A number of this form asks for a postcode, here typed in lower case, before the
            // application's documents are listed.
            var screen = phone.Do(Guest("type et_tracking_number PEX1234567890", "tap button_track", "type et_postcode \"sw1a 1aa\"", "tap btn_continue"));
            Assert.Contains("=== TrackAnItemHmpoActivity ===", screen);
            Assert.Contains("#text_hmpo_document_type \"Supporting documents\"", screen);

            // Tapping a listed document's number opens its own tracking, which shows the service
            // name.
            screen = phone.Do("tap PA111111116GB");
            Assert.Contains("#tv_tracking_service \"Passport\"", screen);

            // Empties this application's document list on the server.
            LoginTests.Server(phone, d => d["tracking"]["documents"]["1234567890"]["Documents"] = new JsonArray());
            // Tracks again without retyping the number; with the list now empty, the empty-state
            // message shows instead.
            screen = phone.Do("back", "back", "wait 1100", "tap button_track", "type et_postcode \"sw1a 1aa\"", "tap btn_continue");
            Assert.Contains("#tv_message \"When you track an item, it will show here.\"", screen);
        }

        [Fact]
        public void Guide_shows_on_the_first_visit_only()
        {
            using var phone = Phone.Start();
            phone.LogIn();
            // Runs the same steps as SignedIn but leaves the guide open, since the first visit to
            // Track shows it.
            var screen = phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap Track");
            Assert.Contains("=== TrackAnItemPreviewActivity ===", screen);
            // Three Next taps page through to Get started, with waits between the taps.
            screen = phone.Do("tap buttonNext", "wait 1100", "tap buttonNext", "wait 1100", "tap buttonNext", "tap buttonGetStarted");
            Assert.Contains("=== TrackAnItemActivity ===", screen);
            // A second visit goes straight to the tracking list.
            screen = phone.Do("back", "tap Track");
            Assert.Contains("=== TrackAnItemActivity ===", screen);
        }
    }
}
