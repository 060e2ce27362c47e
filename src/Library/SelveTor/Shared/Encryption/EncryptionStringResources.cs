/*
 * Names under which LoginTokenHelper stores KeyChainHelper entries; renaming one leaves values
 * saved under the old name unread on devices that already have them.
 */
namespace Library.SelveTor.Shared.Encryption
{
    /// <summary>
    /// Keychain names of the login tokens and their dates.
    /// </summary>
    public static class EncryptionStringResources
    {
        /// <summary>
        /// Its entry's second part holds the token type; for the other names it is null.
        /// </summary>
        public const string Bearer = "Bearer";
        public const string access_token_date_time = "access_token_date_time";
        public const string refresh_token = "refresh_token";
        public const string logging_in_date_time = "logging_in_date_time";
        public const string AccessTokenExpiresIn = "AccessTokenExpiresIn";
        public const string guid = "guid";
        public const string UserFirstName = "UserFirstName";
        public const string EmailAuth = "EmailAuth";
    }
}
