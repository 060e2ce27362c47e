/*
 * End-to-end stamp journeys on a scripted phone, run as a guest or a signed-in user, each checking
 * the screen dump the commands return. GuestStamps builds the guest path into the Stamps tab and
 * appends whatever steps a test needs. Signed-in tests open the barcoded-stamp screen directly,
 * feed it a scanned code, then check both the screens and the server's recorded state. Expected
 * web URLs are built from the test server's base URL rather than fixed.
 */
namespace SelveTor.Tests
{
    /// <summary>
    /// Stamps on the phone: the guests' stamps page, a barcoded stamp's Sunday upgrade, the stamp
    /// checker and an AR special stamp's message.
    /// </summary>
    public class StampsTests
    {
        /// <summary>
        /// Continues as a guest, agrees, clears the cookie banner and popups, then opens Stamps;
        /// any extra commands run after these, in order.
        /// </summary>
        private static string[] GuestStamps(params string[] then) =>
            new[] { "tap \"Continue as guest\"", "tap Agree", "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close",
                "tap btn_service_message_close", "tap \"Stamps\"" }.Concat(then).ToArray();

        [Fact]
        public void Guest_stamps_page_lists_the_stamp_journeys()
        {
            using var phone = Phone.Start();
            var screen = phone.Do(GuestStamps());

            Assert.Contains("=== StampsPageActivity ===", screen);
            Assert.Contains("#tv_title \"Scan a barcoded stamp\"", screen);
            Assert.Contains("#tv_title \"AR special stamps\"", screen);
            Assert.Contains("#tv_title \"Counterfeit stamp scanner\"", screen);
            Assert.Contains("#tv_title \"Browse stamps\"", screen);
        }

        [Fact]
        public void Guest_learns_how_barcoded_stamps_work_then_scans()
        {
            using var phone = Phone.Start();
            // The second Next lands on the final intro page, whose title is checked before Get
            // started opens the camera.
            var screen = phone.Do(GuestStamps("tap \"Scan a barcoded stamp\"", "tap \"Show me how it works\"", "tap btnNext", "wait 1100", "tap btnNext"));
            Assert.Contains("#text_intro_layout_title \"Drop off your letter at a postbox\"", screen);

            Assert.Contains("=== PB1CameraActivity ===", phone.Do("tap \"Get started\""));
        }

        [Fact]
        public void Guest_browses_the_stamps_shop()
        {
            using var phone = Phone.Start();
            var screen = phone.Do(GuestStamps("tap \"Browse stamps\""));

            Assert.Contains("=== StampsShopWebViewActivity ===", screen);
            // Only the start of the shop URL is checked, so any query string is accepted.
            Assert.Contains("url=" + phone.Server.BaseUrl + "/stamps/shop?", screen);
        }

        [Fact]
        public void Sender_upgrades_a_scanned_service_stamp_to_sunday_delivery()
        {
            using var phone = Phone.Start();
            phone.LogIn();
            // The code is scanned with spaces, but the upgrade URL and the server key carry it
            // without them.
            var screen = phone.Do("start PB0BarcodedStampActivity", "tap btn_scan", "scan JGB 62 SD1 000000000301");
            Assert.Contains("Are you sending or receiving?", screen);

            screen = phone.Do("tap \"I am sending\"", "tap btn_upgrade_to_sunday_delivery");
            Assert.Contains("=== PB5WebviewActivity ===", screen);
            Assert.Contains("/stamps/upgrade?barcode=JGB62SD1000000000301", screen);

            // Following the thank-you link stands for the payment finishing. The server must then
            // hold an upgrade keyed by the barcode with the signed-in user's email.
            screen = phone.Do($"link {phone.Server.BaseUrl}/stamps/upgrade/payment/thankyou?barcode=JGB62SD1000000000301");
            Assert.Contains("title=\"Thank you\"", screen);
            // The server's state is read under its lock so the check doesn't race the server's own
            // handling.
            lock (phone.Server.State.Lock)
            {
                Assert.Equal("ann@example.com", phone.Server.State.Data["stamps"]["upgrades"]["JGB62SD1000000000301"]["Email"].GetValue<string>());
            }
            // Back from the thank-you page must return to the upgrade screen.
            Assert.Contains("=== BarcodedStampUpgradeActivity ===", phone.Do("back"));
        }

        [Fact]
        public void Sender_adds_a_video_message_to_a_scanned_stamp()
        {
            using var phone = Phone.Start();
            phone.LogIn();
            // After the intro screen's Thank you, the recording screen shows its congratulation.
            // Adding the video must store the signed-in sender against the barcode.
            var screen = phone.Do("start PB0BarcodedStampActivity", "tap btn_scan", "scan JGB 62 SD1 000000000301", "tap \"I am sending\"",
                "tap btn_add_a_video_message", "tap \"Thank you\"");
            Assert.Contains("#tv_video_description \"Congratulations\"", screen);

            screen = phone.Do("tap btn_add_video");
            Assert.Contains("\"Your video message has been added to your stamp.\"", screen);
            lock (phone.Server.State.Lock)
            {
                Assert.Equal("ann@example.com", phone.Server.State.Data["stamps"]["stampMedia"]["JGB62SD1000000000301"]["Sender"].GetValue<string>());
            }
        }

        [Fact]
        public void Guest_checks_a_genuine_stamp_and_an_unreadable_one()
        {
            using var phone = Phone.Start();
            // The scanner accepts a type 61 stamp as genuine, even though the rules tests don't
            // count 61 as a barcoded stamp.
            var screen = phone.Do(GuestStamps("tap \"Counterfeit stamp scanner\"", "tap Continue", "scan JGB 61 2ND 000000000201"));

            Assert.Contains("=== CounterfeitStampScannerResultActivity ===", screen);
            Assert.Contains("#tv_result_title \"This stamp is genuine\"", screen);

            // Unreadable text keeps the user on the scanner with a hint, and the guest footer
            // stays shown.
            screen = phone.Do("tap btn_scan_another_stamp", "scan HELLO");
            Assert.Contains("=== CounterfeitStampScannerActivity ===", screen);
            Assert.Contains("Please make sure the stamp barcode is fully visible", screen);
            Assert.Contains("LinearLayout #guest_footer", screen);
        }

        [Fact]
        public void Guest_watches_an_ar_special_stamp()
        {
            using var phone = Phone.Start();
            // A recognised AR image plays its video after a short wait, and the guest is offered
            // both another stamp and log in.
            var screen = phone.Do(GuestStamps("tap \"AR special stamps\"", "ar-image transformers_optimus", "wait 600"));

            Assert.Contains("[video] played " + phone.Server.BaseUrl + "/media/v1/edm/AR1/manifest(format=mpd-time-cmaf)", screen);
            Assert.Contains("#closeBtn \"Try another stamp\"", screen);
            Assert.Contains("#loginBtn \"Log in\"", screen);
        }
    }
}
