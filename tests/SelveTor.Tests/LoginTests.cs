/*
 * Tests log-in and account flows on the Phone harness, plus the unit rules under them. The flow
 * tests drive screens with text commands and assert on screen dumps. Several first change the
 * server's JSON state through Server, such as access-token lifetime or refresh tokens, and then
 * wait so a token runs out. Results are checked in the server state, the keychain file and the
 * shared preferences file. The last two theories test password validation and the failed-login
 * countdown directly.
 */
using System.Text.Json.Nodes;
using Library.SelveTor.Shared.Registration;
using Library.SelveTor.Shared.SqlLite;

namespace SelveTor.Tests
{
    /// <summary>
    /// Logging in and out on the phone: the log-in checks and lock-out, the session's token refresh,
    /// verifying an email, biometric log-in, saved passwords and registration.
    /// </summary>
    public class LoginTests
    {
        /// <summary>
        /// The log-in submit tap, used after every filled-in form.
        /// </summary>
        private const string Button = "tap activity_login_button_login";

        [Fact]
        public void Log_in_checks_the_fields_locks_after_five_failures_and_opens_home()
        {
            using var phone = Phone.Start();
            var screen = phone.Do("tap \"Log in\"", "tap Agree", Button);
            Assert.Contains("#textinput_error \"Please enter your email\"", screen);
            Assert.Contains("#textinput_error \"Please enter your password\"", screen);
            // An address without a full domain is refused as invalid before any attempt is
            // checked.
            Assert.Contains("\"Please enter a valid email address\"", phone.Do("wait 1000", "type text_input_email_edit ann@example", "type text_input_password_edit wrong", Button));
            Assert.Contains("[browser] https://127.0.0.1", phone.Do("tap OK", "tap \"Forgotten password\""));

            phone.Do("type text_input_email_edit ann@example.com");
            // The loop expects the countdown text to fall by one on each failed press, from 5 to
            // 1, and closes each alert with OK.
            for (int left = 5; left > 0; left--)
            {
                Assert.Contains($"You have {left} attempt", phone.Do("wait 1000", Button));
                phone.Do("tap OK");
            }
            // Once locked, even the right password is refused for the rest of the day.
            Assert.Contains("\"You have used all of your attempts today\"", phone.Do("wait 1000", "type text_input_password_edit Passw0rd!", Button));

            // The lock applies per email, so a different account still logs in and reaches home
            // after the biometrics offer.
            screen = phone.Do("tap OK", "type text_input_email_edit cara@example.com", "wait 1000", Button);
            Assert.Contains("--- alert: Log in with biometrics ---", screen);
            screen = phone.Do("tap \"Maybe later\"", "tap \"Accept all\"", "tap btn_close");
            Assert.Contains("=== HomeMainMenuActivity ===", screen);
            Assert.Contains("\"Welcome back, Cara\"", screen);
        }

        [Fact]
        public void Session_refreshes_an_expired_token_and_logs_out_from_the_account_menu()
        {
            using var phone = Phone.Start();
            // Tokens issued at log-in live for 1 second. The lifetime is set back to 3600 straight
            // after, so the refreshed token lasts, and the 1.2 s sleep makes sure the first one
            // has expired.
            Server(phone, d => d["accounts"]["accessTokenSeconds"] = 1);
            phone.LogIn();
            Server(phone, d => d["accounts"]["accessTokenSeconds"] = 3600);
            string first = Keychain(phone, "Bearer");
            Thread.Sleep(1200);

            Assert.Contains("=== AccountActivity ===", phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account"));
            string refreshed = Keychain(phone, "Bearer");
            Assert.NotEqual(first, refreshed);
            // Two tokens issued for the account means exactly one refresh happened after the
            // log-in.
            Assert.Equal(2, Server(phone, d => d["tokens"].AsObject().Count(t => t.Value["Email"].ToString() == "ann@example.com")));

            var screen = phone.Do("tap \"Log out\"", "tap button");
            Assert.Contains("=== MainLandingPageActivity ===", screen);
            // Logging out removes the access token from the keychain.
            Assert.Null(Keychain(phone, "Bearer"));
        }

        [Fact]
        public void A_refused_refresh_token_ends_the_session_at_the_log_in_page()
        {
            using var phone = Phone.Start();
            Server(phone, d => d["accounts"]["accessTokenSeconds"] = 1);
            phone.LogIn();
            // Emptying the server's refresh tokens makes the next refresh fail. The app then
            // returns to the log-in page and drops its stored refresh token.
            Server(phone, d => d["accounts"]["refreshTokens"] = new JsonObject());
            Thread.Sleep(1200);

            var screen = phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More");
            Assert.Contains("=== LoginActivity ===", screen);
            Assert.Null(Keychain(phone, "refresh_token"));
        }

        /// <summary>
        /// The screen is opened while the 2-second token is valid and then left until it runs out.
        /// The next request must cause exactly one new token and keep the refresh token.
        /// </summary>
        [Fact]
        public void An_access_token_that_runs_out_on_an_open_screen_is_refreshed_once_for_the_next_request()
        {
            using var phone = Phone.Start();
            Func<int> issued = () => Server(phone, d => d["tokens"].AsObject().Count(t => t.Value["Email"].ToString() == "ann@example.com"));
            Server(phone, d => d["accounts"]["accessTokenSeconds"] = 2);
            phone.LogIn();
            phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account");
            Server(phone, d => d["accounts"]["accessTokenSeconds"] = 3600);
            Thread.Sleep(2200);
            int before = issued();

            Assert.Contains("#tv_name \"Ann Smith\"", phone.Do("tap \"Manage account\""));
            Assert.Equal(before + 1, issued());
            Assert.NotNull(Keychain(phone, "refresh_token"));
        }

        [Fact]
        public void An_unverified_email_is_asked_to_be_verified()
        {
            using var phone = Phone.Start();
            var screen = phone.LogIn("ben@example.com");
            Assert.Contains("=== VerifyEmailActivity ===", screen);
            Assert.Contains("#txt_title \"Almost there\"", screen);
            Assert.Contains("\"We've sent an email to ben@example.com. Please follow the link in it to confirm your email address.\"", screen);
            Assert.Contains("[browser] https://127.0.0.1", phone.Do("tap \"Having trouble?\""));
            Assert.Contains("=== LoginActivity ===", phone.Do("tap btn_close"));
        }

        [Fact]
        public void Biometrics_once_enabled_log_in_with_the_stored_details()
        {
            using var phone = Phone.Start();
            phone.Do("tap \"Log in\"", "tap Agree", "type text_input_email_edit ann@example.com", "type text_input_password_edit Passw0rd!", Button,
                "tap \"Enable biometrics\"", "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account", "tap \"Log out\"", "tap button");
            // Enabling biometrics stores the password in the keychain, and a later biometric
            // success logs in with it.
            Assert.Equal("Passw0rd!", Keychain(phone, "PasswordAuth"));

            var screen = phone.Do("biometrics success", "tap \"Log in\"");
            Assert.Contains("[biometrics] SelveTor: success", screen);
            Assert.Contains("--- alert: Get instant delivery notifications ---", screen);
            Assert.Contains("=== HomeMainMenuActivity ===", phone.Do("tap Continue", "tap btn_close"));
        }

        [Fact]
        public void Settings_turns_biometric_log_in_on_and_off()
        {
            using var phone = Phone.Start();
            var prefs = Path.Combine(phone.DataDirectory, "shared_prefs", "com.selvetor.droid_preferences.json");
            phone.LogIn();
            var screen = phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account", "tap Settings", "tap \"Log in with biometrics\"",
                "tap \"Enable biometrics\"", "tap OK");
            Assert.Contains("=== SettingsActivity ===", screen);
            // The settings toggle is read back from the app's shared-preferences JSON: true after
            // enabling, false after choosing Maybe later.
            Assert.True(JsonNode.Parse(File.ReadAllText(prefs))["biometrics_enable_login"].GetValue<bool>());

            Assert.Contains("=== HomeMainMenuActivity ===", phone.Do("tap \"Log in with biometrics\"", "tap \"Maybe later\""));
            Assert.False(JsonNode.Parse(File.ReadAllText(prefs))["biometrics_enable_login"].GetValue<bool>());
        }

        [Fact]
        public void Saved_passwords_none_on_a_new_phone_and_the_last_email_is_offered_again()
        {
            using var phone = Phone.Start();
            var screen = phone.Do("tap \"Log in\"", "tap Agree");
            // A line ending right after the field id means the field has no text, so nothing is
            // pre-filled on a new phone.
            Assert.Contains("TextInputEditText #text_input_email_edit\n", screen);
            Assert.Contains("TextInputEditText #text_input_password_edit\n", screen);

            screen = phone.Do("type text_input_email_edit ann@example.com", "type text_input_password_edit Passw0rd!", Button, "tap \"Maybe later\"",
                "tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account", "tap \"Log out\"", "tap button", "tap \"Log in\"");
            // After logging out, the last email is filled in again but the password stays empty.
            Assert.Contains("#text_input_email_edit \"ann@example.com\"", screen);
            Assert.Contains("TextInputEditText #text_input_password_edit\n", screen);
        }

        [Fact]
        public void Register_takes_each_step_creates_the_account_and_asks_to_verify_it()
        {
            using var phone = Phone.Start();
            var screen = phone.Do("tap Register", "tap Agree", "type tie_registration_email dan@example.com", "tap btn_registration_continue");
            Assert.Contains("#tv_minChar \"At least 8 characters\"", screen);
            screen = phone.Do("wait 1000", "type tie_registration_password short", "tap btn_registration_continue");
            Assert.Contains("#textinput_error \"Make sure your password contains all of the required characters.\"", screen);

            screen = phone.Do("wait 1000", "type tie_registration_password Secret12!", "tap btn_registration_continue", "wait 1000",
                "type tie_registration_first_name Dan", "type tie_registration_last_name Jones", "type tie_registration_mobile 07700900456",
                "tap btn_registration_continue", "type tie_lp_deliveryAddress_address Mill Lane");
            // The typed street brings up a matching address suggestion, and the first one is
            // selected.
            Assert.Contains("\"Flat 2 Rose Court Mill Lane,Testford, TE2 2AB\"", screen);
            screen = phone.Do("select rv_RegistrationAddressSearch_address 0", "tap btn_registration_address_search", "check cb_registration_marketing_email",
                "wait 1000", "tap btn_registration_continue");
            Assert.Contains("\"We've sent an email to dan@example.com. Please follow the link in it to confirm your email address.\"", screen);

            // The user record is cloned inside the lock, so the assertions read a copy that later
            // server changes cannot alter.
            var dan = Server(phone, d => d["accounts"]["users"].AsArray().Single(u => u["Email"].ToString() == "dan@example.com").DeepClone());
            Assert.Equal(("Secret12!", "Jones", false), (dan["Password"].ToString(), dan["LastName"].ToString(), dan["Verified"].GetValue<bool>()));
            Assert.True(dan["Marketing"]["Email"].GetValue<bool>());
            Assert.Equal("TE2 2AB", dan["Addresses"][0]["PostCode"].ToString());
        }

        /// <summary>
        /// The first row meets all five rules. "short1!" has 7 characters and misses MinChars, and
        /// "Secret 12!" misses NoSpaces. "12345678£" has no letter, with "£" counting as the
        /// special character. An empty password meets none. HasMetAllRules is true only in the
        /// first row.
        /// </summary>
        [Theory]
        [InlineData("Secret12!", PasswordCriteria.MinChars | PasswordCriteria.MinOneLetter | PasswordCriteria.MinOneNumber | PasswordCriteria.MinOneSpecialChar | PasswordCriteria.NoSpaces, true)]
        [InlineData("short1!", PasswordCriteria.MinOneLetter | PasswordCriteria.MinOneNumber | PasswordCriteria.MinOneSpecialChar | PasswordCriteria.NoSpaces, false)]
        [InlineData("Secret 12!", PasswordCriteria.MinChars | PasswordCriteria.MinOneLetter | PasswordCriteria.MinOneNumber | PasswordCriteria.MinOneSpecialChar, false)]
        [InlineData("12345678£", PasswordCriteria.MinChars | PasswordCriteria.MinOneNumber | PasswordCriteria.MinOneSpecialChar | PasswordCriteria.NoSpaces, false)]
        [InlineData("", PasswordCriteria.None, false)]
        public void Password_rules(string password, PasswordCriteria met, bool valid)
        {
            var helper = new PasswordHelper();
            var result = helper.ValidatePassword(password);
            Assert.Equal(met, result);
            Assert.Equal(valid, helper.HasMetAllRules(result));
        }

        [Theory]
        [InlineData(1, false, "You have 4 attempts remaining.")]
        [InlineData(4, false, "You have 1 attempt remaining.")]
        [InlineData(5, true, "You have 0 attempts remaining.")]
        public void Failed_logins_count_down_to_a_lock_for_the_day(int failures, bool locked, string left)
        {
            // A fresh temporary data directory for each run gives the login-attempt store an empty
            // start.
            StandIn.Device.DataDirectory = Path.Combine(Path.GetTempPath(), "login-rules-" + Guid.NewGuid().ToString("N"));
            // An Application instance is created before the store is opened.
            _ = new Android.App.Application();
            var attempts = new SqlLoginAttempt();
            for (int i = 0; i < failures; i++)
            {
                // Failures are recorded with a leading space and mixed case, but looked up in
                // lower case. The rows therefore expect the email to be trimmed and case-folded.
                // Example: after 5 failures the count reads 0 and the account is locked.
                attempts.SetFailedAttempt(" Jo@Example.com");
            }
            Assert.Equal((locked, left), (attempts.IsAccountLocked("jo@example.com"), attempts.GetRemainingAttemptsText("jo@example.com")));
            // A successful log-in deletes the record, so the countdown resets to 5.
            attempts.SuccessLoginDeleteModel("JO@example.com");
            Assert.Equal("You have 5 attempts remaining.", attempts.GetRemainingAttemptsText("jo@example.com"));
        }

        /// <summary>
        /// Runs read on the server's JSON state under its lock and returns the result. Anything
        /// returned that is still part of the state should be cloned before use outside the lock.
        /// </summary>
        internal static T Server<T>(Phone phone, Func<JsonObject, T> read)
        {
            lock (phone.Server.State.Lock)
            {
                return read(phone.Server.State.Data);
            }
        }

        /// <summary>
        /// Runs a change under the same lock, returning a dummy 0 so that one locked overload
        /// serves both reading and changing.
        /// </summary>
        internal static void Server(Phone phone, Action<JsonObject> change) => Server(phone, d => { change(d); return 0; });

        /// <summary>A value the app keeps in the device's keychain (its Key), or null.</summary>
        internal static string Keychain(Phone phone, string name)
        {
            // The keychain file is a JSON object whose values are themselves JSON texts. The value
            // wanted is the inner object's "Key".
            var file = Path.Combine(phone.DataDirectory, "shared_prefs", "selvetor_keychain.json");
            // Null when the file does not exist or has no entry under that name.
            var entry = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))?[name]?.ToString() : null;
            return entry == null ? null : JsonNode.Parse(entry)?["Key"]?.ToString();
        }
    }
}
