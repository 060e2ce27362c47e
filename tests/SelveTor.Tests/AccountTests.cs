/*
 * Drives the app's My account screens with scripted phone commands, then checks the screen text
 * each command leaves and what the server data and keychain hold afterwards. Each fact starts its
 * own phone and goes in through ManageAccount, which signs in and dismisses the start-up screens,
 * or through Addresses, which goes on to the address screen. Server edits the seeded data mid-test
 * to set up a case, such as preferences that end soon or an emptied token list. User reads back a
 * copy of one account's record to confirm a save. The theories at the end call the shared helpers
 * directly, without a phone.
 */
using System.Text.Json.Nodes;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.MyAccount;
using static SelveTor.Tests.LoginTests;

namespace SelveTor.Tests
{
    /// <summary>
    /// My account on the phone: manage account, personal details, contact numbers, password, delete,
    /// the address with its delivery preferences (safe place, accessibility, expiry, preview).
    /// </summary>
    public class AccountTests
    {
        /// <summary>Signs in, closes the onboarding and opens More, Account, Manage account.</summary>
        private static string ManageAccount(Phone phone, string email = "ann@example.com")
        {
            // LogIn only signs in; the taps after it close, in order, the "Accept all" prompt,
            // btn_close and two service messages before reaching Manage account, so any change to
            // the start-up screens breaks every test here.
            phone.LogIn(email);
            return phone.Do("tap \"Accept all\"", "tap btn_close", "tap btn_service_message_close", "tap btn_service_message_close", "tap More", "tap Account", "tap \"Manage account\"");
        }

        /// <summary>The address screen; it pauses (a real-time delay) before it lists the preferences.</summary>
        private static string Addresses(Phone phone, string email = "ann@example.com", bool pastPreview = true)
        {
            ManageAccount(phone, email);
            phone.Do("tap \"Address and delivery preferences\"");
            // The preferences appear only after a delay in real time, so the thread sleeps before
            // the screen is read. With pastPreview, btnStart dismisses the first-visit preview;
            // false leaves the preview open for the test that checks it.
            Thread.Sleep(300);
            return pastPreview ? phone.Do("screen", "tap btnStart") : phone.Do("screen");
        }

        /// <summary>
        /// Returns a deep copy of the single user with this email, so the assertions read a
        /// snapshot and not live data. It gives null once the account is gone, which the delete
        /// test relies on, and SingleOrDefault throws if two users share the email.
        /// </summary>
        private static JsonNode User(Phone phone, string email = "ann@example.com") =>
            Server(phone, d => d["accounts"]["users"].AsArray().SingleOrDefault(u => u["Email"].ToString() == email)?.DeepClone());

        [Fact]
        public void Manage_account_shows_the_name_email_and_what_can_be_changed()
        {
            using var phone = Phone.Start();
            var screen = ManageAccount(phone);
            Assert.Contains("=== ManageAccountActivity ===", screen);
            Assert.Contains("#tv_name \"Ann Smith\"", screen);
            Assert.Contains("#tv_email_address \"ann@example.com\"", screen);
            // Each of the six rows must appear; their order is not checked.
            foreach (var row in new[] { "Personal details", "Password", "Address and delivery preferences", "Contact numbers", "Marketing preferences", "Delete account" })
            {
                Assert.Contains($"#tv_generic_row_title \"{row}\"", screen);
            }
        }

        [Fact]
        public void Personal_details_need_a_name_and_a_change_is_saved()
        {
            using var phone = Phone.Start();
            ManageAccount(phone);
            var screen = phone.Do("tap \"Personal details\"");
            Assert.Contains("#dropdown_title \"Mrs\"", screen);
            // Typing nothing after the field id clears the first name, so the save must stop at
            // the required-field error.
            Assert.Contains("#textinput_error \"Please enter the required information\"", phone.Do("type edit_text_first_name ", "tap btn_save"));

            // Index 2 of the title dropdown is expected to be "Miss", as the record check below
            // confirms.
            screen = phone.Do("wait 1000", "type edit_text_first_name Annie", "select dropdown_title 2", "tap btn_save");
            Assert.Contains("#viewTitle \"Saved\"", screen);
            Assert.Contains("#tv_name \"Annie Smith\"", phone.Do("tap OK", "back"));
            var ann = User(phone);
            Assert.Equal(("Miss", "Annie"), (ann["Title"].ToString(), ann["FirstName"].ToString()));
            // The first name is also kept in the keychain under UserFirstName, so a save has to
            // update both places.
            Assert.Equal("Annie", Keychain(phone, "UserFirstName"));
        }

        [Fact]
        public void Contact_numbers_need_a_valid_mobile_and_are_saved()
        {
            using var phone = Phone.Start();
            ManageAccount(phone);
            Assert.Contains("#inputMobile \"07700900123\"", phone.Do("tap \"Contact numbers\""));
            // "12ab" fails the phone-number pattern, while an empty field gives the required-field
            // error instead, so these are two separate checks.
            Assert.Contains("#textinput_error \"Please enter a valid UK phone number.\"", phone.Do("type inputMobile 12ab", "tap saveChanges"));
            Assert.Contains("#textinput_error \"Please enter the required information\"", phone.Do("wait 1000", "type inputMobile ", "tap saveChanges"));

            // The mobile is stored exactly as typed, space included, as the MobileNumber assertion
            // shows.
            var screen = phone.Do("wait 1000", "type inputMobile 07700 900999", "type inputHome 01632960001", "tap saveChanges");
            Assert.Contains("#viewTitle \"Saved\"", screen);
            var ann = User(phone);
            Assert.Equal(("07700 900999", "01632960001"), (ann["MobileNumber"].ToString(), ann["HomeNumber"].ToString()));
        }

        [Fact]
        public void Change_password_refuses_a_wrong_current_one_and_saves_a_new_one()
        {
            using var phone = Phone.Start();
            ManageAccount(phone);
            // The weak new password "abc" is refused with the strength message even though the
            // current password is right.
            var screen = phone.Do("tap Password", "type current_password_textInput Passw0rd!", "type new_password_textInput abc", "tap btn_Save");
            Assert.Contains("#textinput_error \"Make sure your password contains all of the required characters.\"", screen);

            // A wrong current password together with a valid new one is refused with a dialog.
            // After "Try again" only the current password is retyped, so the new one must still be
            // in its field.
            screen = phone.Do("wait 1000", "type current_password_textInput Wrong1!x", "type new_password_textInput NewPass1!", "tap btn_Save");
            Assert.Contains("#viewMessage \"Your current password does not match our records\"", screen);

            screen = phone.Do("tap \"Try again\"", "wait 1000", "type current_password_textInput Passw0rd!", "tap btn_Save");
            Assert.Contains("#viewMessage \"Your password has been updated\"", screen);
            // The server record holds the password as typed, so the new value can be compared
            // directly.
            Assert.Equal("NewPass1!", User(phone)["Password"].ToString());
        }

        [Fact]
        public void Delete_account_needs_the_password_then_logs_out()
        {
            using var phone = Phone.Start();
            ManageAccount(phone);
            var screen = phone.Do("tap \"Delete account\"", "tap btn_delete", "type PasswordEdit nope", "tap btn_Delete");
            Assert.Contains("#viewMessage \"Your password does not match our records\"", screen);

            screen = phone.Do("tap \"Try again\"", "wait 1000", "type PasswordEdit Passw0rd!", "tap btn_Delete");
            Assert.Contains("=== MainLandingPageActivity ===", screen);
            Assert.Contains("#viewMessage \"Your account has been deleted.\"", screen);
            // Deleting removes the user record, so User gives null, and removes the Bearer entry
            // from the keychain.
            Assert.Null(User(phone));
            Assert.Null(Keychain(phone, "Bearer"));
        }

        [Fact]
        public void Addresses_list_the_preferences_and_extend_those_expiring_soon()
        {
            using var phone = Phone.Start();
            // The "s" format gives a sortable local time. Every preference of users[1], expected
            // to be cara's record, is set to end in 10 days, which is inside the 30-day renewal
            // window checked by the theory below.
            string soon = DateTime.Now.AddDays(10).ToString("s");
            Server(phone, d => d["accounts"]["users"][1]["DeliveryPreferences"].AsArray().ToList().ForEach(p => p["EndDate"] = soon));
            var screen = Addresses(phone, "cara@example.com");
            Assert.Contains("#tv_flat_name \"Flat 2\"", screen);
            Assert.Contains("#tv_delivery_preference_description \"Porch\"", screen);
            Assert.Contains("#tv_delivery_preference_description \"Knock louder\"", screen);
            Assert.Contains($"#tvExpirationDate \"Your delivery preferences will expire on {DateTime.Now.AddDays(10):dd MMMM yyyy}.\"", screen);

            Assert.Contains("#viewMessage \"Your delivery preferences have been extended.\"", phone.Do("tap btnUpdateExpired"));
            // Extending must push the end date more than 300 days ahead; only the first preference
            // is checked.
            Assert.True(DateTime.Parse(User(phone, "cara@example.com")["DeliveryPreferences"][0]["EndDate"].ToString()) > DateTime.Now.AddDays(300));
            Assert.Contains("#tv_toolbar_title \"Redirect your mail\"", phone.Do("tap OK", "tap deliveryPreferencesMovingLink"));
            // The link command opens the moving checklist URL, and Continue hands it on so that it
            // shows as a "[browser]" line.
            Assert.Contains("[browser] https://moving.example.org/Checklist?Ref=Ab1", phone.Do("link https://moving.example.org/Checklist?Ref=Ab1", "tap Continue"));
        }

        [Fact]
        public void Edit_address_picks_a_found_address_and_refuses_an_unserviced_postcode()
        {
            using var phone = Phone.Start();
            Addresses(phone);
            var screen = phone.Do("tap \"12 High Street\"", "type tie_lp_deliveryAddress_address TE1 1ST");
            Assert.Contains("#tv_list_item \"TE1 1ST,Testford  - Many Addresses\"", screen);
            // Picking index 0 and then index 2 in the address search list must fill in the
            // property name "Ivy House".
            screen = phone.Do("select rv_RegistrationAddressSearch_address 0", "select rv_RegistrationAddressSearch_address 2");
            Assert.Contains("#tie_lp_deliveryAddress_propertyName \"Ivy House\"", screen);

            phone.Do("tap btn_registration_address_search");
            // The address screen pauses in real time again after the search, so the thread sleeps
            // before the screen is read.
            Thread.Sleep(300);
            screen = phone.Do("screen");
            Assert.Contains("#viewMessage \"Your address has been updated, but unfortunately delivery preferences are not available at your new address.\"", screen);
            Assert.Contains("#tv_property_name \"Ivy House 14 High Street\"", screen);
            // The saved address carries DPS "1B", and the dialog says delivery preferences are
            // unavailable there.
            Assert.Equal("1B", User(phone)["Addresses"][0]["Dps"].ToString());

            screen = phone.Do("tap OK", "tap \"Ivy House 14 High Street\"", "type tie_lp_deliveryAddress_postcode GY1 1AA", "tap btn_registration_address_search");
            Assert.Contains("#viewTitle \"Unserviced postcode\"", screen);
            // The unserviced postcode GY1 1AA is refused, so the stored postcode stays TE1 1ST.
            Assert.Equal("TE1 1ST", User(phone)["Addresses"][0]["PostCode"].ToString());
        }

        [Fact]
        public void Safe_place_other_needs_a_description_warns_of_bins_and_is_kept_then_deleted()
        {
            using var phone = Phone.Start();
            Addresses(phone);
            // Picker index 3 is expected to be "Other", which needs a description, so saving it
            // empty shows the required error.
            var screen = phone.Do("tap Safeplace", "select picker_safeplace 3", "tap button_save");
            Assert.Contains("#picker_safeplace \"Other\"", screen);
            Assert.Contains("#textinput_error \"Please enter the required information\"", screen);

            screen = phone.Do("wait 1000", "type \"Description of safeplace\" Behind the green bin", "tap button_save");
            // A description that mentions a bin brings up a warning, which "Save and continue"
            // still gets past; the bins theory at the end checks the same rule directly.
            Assert.Contains("#viewTitle \"Did you say bin?\"", screen);
            phone.Do("tap \"Save and continue\"");
            Thread.Sleep(300);
            Assert.Contains("#viewTitle \"Preferences saved\"", phone.Do("screen"));
            var saved = User(phone)["DeliveryPreferences"][0];
            // Value holds the picked option and Description holds the free text.
            Assert.Equal(("Other", "Behind the green bin"), (saved["Value"].ToString(), saved["Description"].ToString()));

            screen = phone.Do("tap OK", "tap Safeplace");
            Assert.Contains("#outlined_edit_text \"Behind the green bin\"", screen);
            phone.Do("tap \"Delete preference\"", "tap Continue");
            Thread.Sleep(300);
            Assert.Contains("#viewTitle \"Delivery preferences deleted\"", phone.Do("screen"));
            // Deleting the only preference leaves an empty array, not a missing field.
            Assert.Empty(User(phone)["DeliveryPreferences"].AsArray());
        }

        [Fact]
        public void Safe_place_rules_link_explains_what_a_safeplace_is()
        {
            using var phone = Phone.Start();
            Addresses(phone);
            Assert.Contains("#viewTitle \"What is a safeplace?\"", phone.Do("tap Safeplace", "tap \"Safeplace meets our rules\""));

            // A session the server has ended logs out when the safe places are fetched.
            phone.Do("tap OK", "back");
            // Emptying tokens ends every session on the server, so the next safe-place fetch after
            // the wait must return the app to the landing page.
            Server(phone, d => d["tokens"] = new JsonObject());
            Assert.Contains("=== MainLandingPageActivity ===", phone.Do("wait 1100", "tap Safeplace"));
        }

        [Fact]
        public void Accessibility_preferences_explain_themselves_and_save_a_switch()
        {
            using var phone = Phone.Start();
            Addresses(phone);
            var screen = phone.Do("tap Accessibility");
            Assert.Contains("#tv_accessibility_preference_title \"Knock louder\"", screen);
            Assert.Contains("#tv_order \"More time required\"", phone.Do("tap \"How it works\""));
            // "How it works" is opened a second time to check that it reopens after closing and
            // shows the same content.
            Assert.Contains("#tv_order \"More time required\"", phone.Do("tap button_close", "tap \"How it works\""));

            phone.Do("tap button_close", "check preference_switch", "tap btn_deliveryPreferences");
            Thread.Sleep(300);
            screen = phone.Do("screen");
            Assert.Contains("#viewTitle \"Preferences saved\"", screen);
            Assert.Contains("#tv_delivery_preference_description \"More time required\"", screen);
            // The switch shows as "More time required" but is stored with Subtype "Wait longer",
            // so the displayed text and the stored value differ.
            Assert.Equal("Wait longer", User(phone)["DeliveryPreferences"][0]["Subtype"].ToString());

            phone.Do("tap OK", "tap Accessibility");
            // With the first user's preferences cleared while the screen is open, the next save is
            // expected to fail, leaving the user on the accessibility screen with an "Oops"
            // dialog.
            Server(phone, d => d["accounts"]["users"][0]["DeliveryPreferences"].AsArray().Clear());
            phone.Do("check preference_switch", "tap btn_deliveryPreferences");
            Thread.Sleep(300);
            screen = phone.Do("screen");
            Assert.Contains("=== MyAccountAccessibilityPreferenceActivity ===", screen);
            Assert.Contains("#viewTitle \"Oops\"", screen);
        }

        [Fact]
        public void Delivery_preferences_preview_opens_on_the_first_visit_and_on_request()
        {
            using var phone = Phone.Start();
            // pastPreview false keeps the preview that opens on the first visit, so btnStart and
            // the "Show me how it works" link can be tested.
            var screen = Addresses(phone, pastPreview: false);
            Assert.Contains("=== DeliveryPreferencesPreviewActivity ===", screen);
            Assert.Contains("#txt_title \"Set your safeplace\"", screen);
            Assert.Contains("#btnStart \"Get started\"", screen);

            Assert.Contains("=== MyAccountAddressActivity ===", phone.Do("tap btnStart"));
            Assert.Contains("=== DeliveryPreferencesPreviewActivity ===", phone.Do("tap \"Show me how it works\""));
            Assert.Contains("=== MyAccountAddressActivity ===", phone.Do("tap btnClose"));
        }

        /// <summary>
        /// Cases: 10 or 11 digits with a leading 0 pass, as do +44 and 0044 prefixes and spaces.
        /// Nine digits, no leading 0, or a hyphen fail.
        /// </summary>
        [Theory]
        [InlineData("07700900123", true)]
        [InlineData("07700 900 123", true)]
        [InlineData("+44 7700900123", true)]
        [InlineData("0044 1632960001", true)]
        [InlineData("0770090012", true)]
        [InlineData("077009001", false)]
        [InlineData("7700900123", false)]
        [InlineData("07700-900123", false)]
        public void Phone_number_rule(string number, bool valid) =>
            Assert.Equal(valid, System.Text.RegularExpressions.Regex.IsMatch(number, PersonalDetailsHelper.PhoneNumberPattern));

        /// <summary>
        /// An empty or null DPS gives DpsNotSet whatever the flag. "1A" with no flag gives
        /// Available, and "1B" flagged PO gives NonAvailable.
        /// </summary>
        [Theory]
        [InlineData("1A", "", SafePlaceStatus.Available)]
        [InlineData("1B", "PO", SafePlaceStatus.NonAvailable)]
        [InlineData("", "", SafePlaceStatus.DpsNotSet)]
        [InlineData(null, "PO", SafePlaceStatus.DpsNotSet)]
        public void Safe_place_status_of_an_address(string dps, string flag, SafePlaceStatus expected) =>
            Assert.Equal(expected, DeliveryPreferenceHelper.GetSafeplaceStatus(dps, flag));

        /// <summary>
        /// A preference with no ID is new and opens in Add mode; one with an ID opens in Update
        /// mode, unless its value is opt out, which matches even with surrounding spaces.
        /// </summary>
        [Theory]
        [InlineData(null, null, SafePlacePageEditMode.Add)]
        [InlineData("dp-1", "Porch", SafePlacePageEditMode.Update)]
        [InlineData("dp-1", " opt out ", SafePlacePageEditMode.OptOut)]
        public void Safe_place_page_mode(string id, string value, SafePlacePageEditMode expected) =>
            Assert.Equal(expected, DeliveryPreferenceHelper.GetSafePlacePageEditMode(new DeliveryPreferenceModel { ID = id, Subtype = "Safeplace", Value = value }));

        /// <summary>
        /// Due means the end falls at most 30 days after the given day, and ends already past count
        /// as due: 30 is due, 31 is not, -5 is due, and no end date is never due. Today is passed
        /// in, so the result does not depend on when the test runs.
        /// </summary>
        [Theory]
        [InlineData(10, true)]
        [InlineData(30, true)]
        [InlineData(-5, true)]
        [InlineData(31, false)]
        [InlineData(null, false)]
        public void Preference_renewal_is_due_within_30_days_of_its_end(int? endsInDays, bool due) =>
            Assert.Equal(due, DeliveryPreferenceHelper.IsDueForRenewal(endsInDays == null ? null : DateTime.Today.AddDays(endsInDays.Value), DateTime.Today));

        /// <summary>
        /// Either the description or the instructions can flag bins, and plural "bins" counts.
        /// "Robin's shed" contains the letters "bin" but is not flagged, so a plain substring test
        /// would fail this case.
        /// </summary>
        [Theory]
        [InlineData("Behind the green bin", "", true)]
        [InlineData("Porch", "in the wheelie bins", true)]
        [InlineData("Cabinet by the door", "Robin's shed", false)]
        public void Bins_are_never_a_safe_place(string description, string instructions, bool bins) =>
            Assert.Equal(bins, DeliveryPreferenceHelper.SafePlaceDescriptionHasBins(description, instructions));
    }
}
