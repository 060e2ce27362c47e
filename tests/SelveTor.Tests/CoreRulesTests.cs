using System;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules the journeys rest on: email and postcode checks, token validity, the keychain.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// The rows expect surrounding spaces and a plus sign to be accepted, and a domain without
        /// a dot, an inner space, a missing local part or an empty string to be rejected.
        /// </summary>
        [Theory]
        [InlineData("jo.bloggs@example.com", true)]
        [InlineData(" jo+post@mail.example.co.uk ", true)]
        [InlineData("jo.bloggs@example", false)]
        [InlineData("jo bloggs@example.com", false)]
        [InlineData("@example.com", false)]
        [InlineData("", false)]
        public void Email_rule(string email, bool valid) => Assert.Equal(valid, Utilities.IsValidEmail(email));

        /// <summary>
        /// The rows expect lower case without a space ("eh11aa") and "GIR 0AA" to pass, and an area
        /// starting with Q, a missing inward letters part or all digits to fail.
        /// </summary>
        [Theory]
        [InlineData("N1 4AN", true)]
        [InlineData("eh11aa", true)]
        [InlineData("SW1A 1AA", true)]
        [InlineData("GIR 0AA", true)]
        [InlineData("Q1 1AA", false)]
        [InlineData("N1 4", false)]
        [InlineData("12345", false)]
        public void Uk_postcode_rule(string postcode, bool valid) => Assert.Equal(valid, Utilities.IsValidPostcode(postcode));

        /// <summary>
        /// Formatting is expected to trim, upper-case, drop the hyphen and put one space before the
        /// last three characters; "n1", too short for an inward part, comes back as "N1" with no
        /// space.
        /// </summary>
        [Theory]
        [InlineData(" n1-4an ", "N1 4AN")]
        [InlineData("sw1a1aa", "SW1A 1AA")]
        [InlineData("n1", "N1")]
        public void Postcode_is_formatted(string input, string expected) => Assert.Equal(expected, Utilities.FormatAndRemoveInvalidCharactersFromPostCode(input));

        /// <summary>
        /// Ten seconds old with an hour's life is valid; 3601 seconds old with 3600 is expired; an
        /// empty token or a zero lifetime is invalid even when just issued.
        /// </summary>
        [Theory]
        [InlineData("token", -10, 3600, true)]
        [InlineData("token", -3601, 3600, false)]
        [InlineData("", -10, 3600, false)]
        [InlineData("token", -10, 0, false)]
        public void Access_token_validity(string token, int issuedSecondsAgo, double expiresIn, bool valid)
        {
            // issuedSecondsAgo is negative, so AddSeconds moves the issue time back from now.
            Assert.Equal(valid, TokenHelper.IsAccessTokenValid(token, DateTime.Now.AddSeconds(issuedSecondsAgo), expiresIn));
        }

        /// <summary>
        /// The rows expect validity at 29 days after login but not at 31, and a refresh only when
        /// the token is valid and keep-me-logged-in is set; a null token is neither valid nor
        /// refreshed.
        /// </summary>
        [Theory]
        [InlineData("refresh", 29, true, true, true)]
        [InlineData("refresh", 31, true, false, false)]
        [InlineData("refresh", 1, false, true, false)]
        [InlineData(null, 1, true, false, false)]
        public void Refresh_token_validity(string token, int loggedInDaysAgo, bool keepMeLoggedIn, bool valid, bool shouldRefresh)
        {
            DateTime login = DateTime.Now.AddDays(-loggedInDaysAgo);
            Assert.Equal(valid, TokenHelper.IsRefreshTokenValid(token, login));
            Assert.Equal(shouldRefresh, TokenHelper.ShouldRefreshAccessToken(token, login, keepMeLoggedIn));
        }

        [Theory]
        [InlineData("08:00", "8am")]
        [InlineData("17:30", "5:30pm")]
        [InlineData("12:00", "12pm")]
        [InlineData("00:15", "12:15am")]
        [InlineData(null, "")]
        public void Opening_hours_in_12_hour_form(string time, string expected) => Assert.Equal(expected, HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(time));
    }

    /// <summary>
    /// The keychain and preferences on the stand-in device's storage; in the "Device" collection, as it sets the
    /// device's data folder.
    /// </summary>
    [Collection("Device")]
    public class DeviceStorageTests
    {

        /// <summary>
        /// A new KeyChainHelper reads the values back, so they must come from storage and not from
        /// the instance that wrote them; one row stores a null value.
        /// </summary>
        [Theory]
        [InlineData("Gateway ClientId", "id-1", null)]
        [InlineData("Bearer", "abc", "Bearer")]
        public void Keychain_round_trip(string name, string key, string value)
        {
            UseFreshDevice();
            var keyChain = new KeyChainHelper();
            Assert.Null(keyChain.GetKeyChainValue(name).Key);
            keyChain.AddKeyChainValue(name, key, value);
            Assert.Equal(key, new KeyChainHelper().GetKeyChainValue(name).Key);
            Assert.Equal(value, new KeyChainHelper().GetKeyChainValue(name).Value);
        }

        [Fact]
        public void Login_tokens_are_saved_read_and_cleared()
        {
            UseFreshDevice();
            var keyChain = new KeyChainHelper();
            LoginTokenHelper.SaveDetailsOnLogin(keyChain, new LoginResultModel { AccessToken = "a1", TokenType = "Bearer", ExpiresIn = 3600, RefreshToken = "r1", Guid = "g1" }, "jo@example.com");
            LoginTokenHelper.AddAnonToken(keyChain, AnonTokenType.TrackingEvents, "t1", DateTime.Now.AddMinutes(5).ToString());
            // The client id passed here is expected back as XIbmClientId, and the saved token must
            // count as valid by its stored time and lifetime.
            var model = LoginTokenHelper.CreateHttpHelperModel(keyChain, true, true, "client");
            Assert.True(TokenHelper.IsAccessTokenValid(model.AccessToken, model.AccessTokenDateTime, model.AccessTokenExpiresIn));
            Assert.Equal(("a1", "Bearer", "r1", "client"), (model.AccessToken, model.TokenType, model.RefreshToken, model.XIbmClientId));
            Assert.Equal("t1", LoginTokenHelper.GetAnonToken(keyChain, AnonTokenType.TrackingEvents).Value);

            // Clearing is expected to remove both the bearer entry and the anonymous token.
            LoginTokenHelper.ClearAllTokenKeys(keyChain);
            Assert.Null(keyChain.GetKeyChainValue(EncryptionStringResources.Bearer).Key);
            Assert.Null(LoginTokenHelper.GetAnonToken(keyChain, AnonTokenType.TrackingEvents));
        }

        /// <summary>
        /// The expected values mix bool, int and string, and Assert.Equal on object compares them
        /// with their types, so 0 and "0" do not match each other.
        /// </summary>
        [Theory]
        [InlineData("KeepMeLoggedIn", false)]
        [InlineData("AgreedTnC", false)]
        [InlineData("OnboardingFirstInstall", true)]
        [InlineData("IsFirstAppInstall", true)]
        [InlineData("EpopLocationFirstLoad", true)]
        [InlineData("Post_16_2", false)]
        [InlineData("HasUserJustRegistered", 0)]
        [InlineData("DeviceNotificationsReminder", "0")]
        [InlineData("HasInstallationId", false)]
        public void Preferences_defaults_of_a_fresh_install(string name, object expected)
        {
            UseFreshDevice();
            var context = Android.App.Application.Context;
            // Post_16_2 is read only after OnboardingFirstInstall, through the short-circuiting
            // &&; any name not listed falls to HasInstallationId, which the last row relies on.
            object actual = name switch
            {
                "KeepMeLoggedIn" => PreferencesHelper.GetKeepMeLoggedIn(context),
                "AgreedTnC" => PreferencesHelper.GetAgreedTnC(context),
                "OnboardingFirstInstall" => PreferencesHelper.GetOnboardingFirstInstall(),
                "IsFirstAppInstall" => PreferencesHelper.GetIsFirstAppInstall(),
                "EpopLocationFirstLoad" => PreferencesHelper.GetEpopLocationFirstLoad(),
                "Post_16_2" => PreferencesHelper.GetOnboardingFirstInstall() && PreferencesHelper.GetPost_16_2(),
                "HasUserJustRegistered" => PreferencesHelper.GetHasUserJustRegistered(),
                "DeviceNotificationsReminder" => PreferencesHelper.GetDeviceNotificationsReminder(),
                _ => PreferencesHelper.HasInstallationId()
            };
            Assert.Equal(expected, actual);
        }

        private static void UseFreshDevice()
        {
            // A GUID in the folder name keeps each call away from the keychain and preferences
            // that earlier tests wrote.
            StandIn.Device.DataDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            // The application is created after the folder is set and then discarded, so it is kept
            // only for what its constructor does.
            _ = new Android.App.Application();
        }
    }
}
