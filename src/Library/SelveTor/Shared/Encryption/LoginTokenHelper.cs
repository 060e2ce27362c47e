/*
 * Keeps the login session in the keychain. Login and refresh write the access token, its type,
 * issue time and lifetime under the names of EncryptionStringResources. CreateHttpHelperModel
 * reads them back into the model that network calls use, and ClearAllTokenKeys deletes them
 * together with every guest token. IsAnonymousUser caches whether a valid login is stored, and a
 * login sets it directly.
 */
using System;
using System.Globalization;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Shared.Encryption.Anon;

namespace Library.SelveTor.Shared.Encryption
{
    /// <summary>
    /// Saves, reads and clears the login tokens in the keychain. Dates are stored in the
    /// round-trip format, which DateTime.TryParse reads in any culture.
    /// </summary>
    public static class LoginTokenHelper
    {
        /// <summary>
        /// Null means not yet worked out; the getter fills it from the keychain on first read and
        /// keeps that answer until the setter changes it.
        /// </summary>
        private static bool? isAnonymousUser;

        /// <summary>
        /// Until set, a user is a guest unless a refresh token from a login is stored and still
        /// valid.
        /// </summary>
        public static bool IsAnonymousUser
        {
            get
            {
                if (isAnonymousUser == null)
                {
                    var keyChainHelper = new KeyChainHelper();
                    // A missing or unreadable login time leaves loginTime at DateTime.MinValue,
                    // which is passed on as it is.
                    DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.logging_in_date_time).Key, out DateTime loginTime);
                    isAnonymousUser = !TokenHelper.IsRefreshTokenValid(keyChainHelper.GetKeyChainValue(EncryptionStringResources.refresh_token).Key, loginTime);
                }
                return isAnonymousUser.Value;
            }
            set => isAnonymousUser = value;
        }

        /// <summary>
        /// Round-trip ("o") text of the local time with its offset, read back by the
        /// DateTime.TryParse calls in this class.
        /// </summary>
        private static string Now => DateTime.Now.ToString("o", CultureInfo.InvariantCulture);

        public static void SaveDetailsOnLogin(KeyChainHelper keyChainHelper, LoginResultModel model, string email)
        {
            // The token type goes into the entry's second part, so CreateHttpHelperModel gets
            // scheme and token from one read; "Bearer" is used when the server sends none.
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.Bearer, model.AccessToken, model.TokenType ?? "Bearer");
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.access_token_date_time, Now);
            // Written in the current culture because CreateHttpHelperModel parses it with
            // double.TryParse in the current culture too; 1.5 in a culture with a decimal comma is
            // stored as "1,5".
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.AccessTokenExpiresIn, model.ExpiresIn.ToString(CultureInfo.CurrentCulture));
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.refresh_token, model.RefreshToken);
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.logging_in_date_time, Now);
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.guid, model.Guid);
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.UserFirstName, model.FirstName);
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.EmailAuth, email);
            // Updates the cached guest status directly, so the next read does not consult the
            // keychain.
            IsAnonymousUser = false;
        }

        /// <summary>
        /// Keeps the refresh token and login time; the lifetime is replaced only when the model's
        /// ExpiresIn is a number of seconds, and guid and first name only when present.
        /// </summary>
        public static void SaveDetailsOnRefreshToken(KeyChainHelper keyChainHelper, RefreshTokenResultModel model)
        {
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.Bearer, model.AccessToken, model.TokenType ?? "Bearer");
            keyChainHelper.AddKeyChainValue(EncryptionStringResources.access_token_date_time, Now);
            // A missing or non-numeric ExpiresIn keeps the lifetime stored at the last login or
            // refresh, now paired with the new issue time.
            if (double.TryParse(model.ExpiresIn, out double expiresIn))
            {
                keyChainHelper.AddKeyChainValue(EncryptionStringResources.AccessTokenExpiresIn, expiresIn.ToString(CultureInfo.CurrentCulture));
            }
            if (!string.IsNullOrEmpty(model.Guid))
            {
                keyChainHelper.AddKeyChainValue(EncryptionStringResources.guid, model.Guid);
            }
            if (!string.IsNullOrEmpty(model.FirstName))
            {
                keyChainHelper.AddKeyChainValue(EncryptionStringResources.UserFirstName, model.FirstName);
            }
        }

        /// <summary>
        /// Removes the login tokens, the user's details and every guest token; client ids stay.
        /// </summary>
        public static void ClearAllTokenKeys(KeyChainHelper keyChainHelper)
        {
            // Exactly the eight names the two save methods write.
            foreach (string name in new[] { EncryptionStringResources.Bearer, EncryptionStringResources.access_token_date_time,
                EncryptionStringResources.AccessTokenExpiresIn, EncryptionStringResources.refresh_token, EncryptionStringResources.logging_in_date_time,
                EncryptionStringResources.guid, EncryptionStringResources.UserFirstName, EncryptionStringResources.EmailAuth })
            {
                keyChainHelper.RemoveKeyChainValue(name);
            }
            // Goes through every member of AnonTokenType, and AnonTokenName builds each name from
            // the member's number, so a type added to the enum is cleared without changing this
            // loop.
            foreach (AnonTokenType tokenType in Enum.GetValues<AnonTokenType>())
            {
                keyChainHelper.RemoveKeyChainValue(KeyChainHelper.AnonTokenName(tokenType));
            }
        }

        public static HttpHelperModel CreateHttpHelperModel(KeyChainHelper keyChainHelper, bool keepMeLoggedIn, bool isAuthenticated,
            string xIbmClientIdKey = null, string xIbmClientSecretKey = null, bool ProtectedJourney = false)
        {
            var bearer = keyChainHelper.GetKeyChainValue(EncryptionStringResources.Bearer);
            // Each failed parse leaves its default: DateTime.MinValue for the two times and 0 for
            // the lifetime, so with no login stored the model gets null tokens, MinValue times and
            // a zero lifetime.
            DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.access_token_date_time).Key, out DateTime accessTokenDateTime);
            DateTime.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.logging_in_date_time).Key, out DateTime loginDateTime);
            double.TryParse(keyChainHelper.GetKeyChainValue(EncryptionStringResources.AccessTokenExpiresIn).Key, out double expiresIn);
            return new HttpHelperModel
            {
                XIbmClientId = xIbmClientIdKey,
                XIbmClientSecret = xIbmClientSecretKey,
                AccessToken = bearer.Key,
                TokenType = bearer.Value,
                AccessTokenDateTime = accessTokenDateTime,
                AccessTokenExpiresIn = expiresIn,
                RefreshToken = keyChainHelper.GetKeyChainValue(EncryptionStringResources.refresh_token).Key,
                RefreshTokenDateTime = loginDateTime,
                KeepMeLoggedIn = keepMeLoggedIn,
                IsInsideLoggedInArea = isAuthenticated,
                ProtectedJourney = ProtectedJourney
            };
        }

        public static void AddAnonToken(KeyChainHelper keyChainHelper, AnonTokenType tokenType, string token, string expirationTime)
        {
            // The expiry string is stored as given; KeyChainHelper.GetAnonToken parses it with the
            // current culture and returns null when that fails, so it must be written in a form
            // that culture reads.
            keyChainHelper.AddKeyChainValue(KeyChainHelper.AnonTokenName(tokenType), token, expirationTime);
        }

        public static AnonToken GetAnonToken(KeyChainHelper keyChainHelper, AnonTokenType tokenType)
        {
            return keyChainHelper.GetAnonToken(tokenType);
        }
    }
}
