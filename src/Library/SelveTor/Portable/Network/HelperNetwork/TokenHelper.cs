using System;

namespace Library.SelveTor.Portable.Network.HelperNetwork
{
    /// <summary>
    /// Validity of the stored login tokens, from when they were issued and how long they last.
    /// </summary>
    public static class TokenHelper
    {
        /// <summary>
        /// How long a refresh token lasts after login.
        /// </summary>
        public static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

        /// <summary>
        /// An access token is valid until its issue time plus its lifetime in seconds. A missing
        /// token, issue time or lifetime is never valid.
        /// </summary>
        public static bool IsAccessTokenValid(string accessToken, DateTime accessTokenDateTime, double expiresIn)
        {
            return !string.IsNullOrWhiteSpace(accessToken) && accessTokenDateTime != DateTime.MinValue && expiresIn > 0
                && DateTime.Now < accessTokenDateTime.AddSeconds(expiresIn);
        }

        public static bool IsRefreshTokenValid(string refreshToken, DateTime loginDateTime)
        {
            return !string.IsNullOrWhiteSpace(refreshToken) && loginDateTime != DateTime.MinValue
                && DateTime.Now < loginDateTime.Add(RefreshTokenLifetime);
        }

        /// <summary>
        /// An expired access token is refreshed only for users who chose to stay logged in and
        /// whose refresh token still holds.
        /// </summary>
        public static bool ShouldRefreshAccessToken(string refreshToken, DateTime loginDateTime, bool keepMeLoggedIn)
        {
            return keepMeLoggedIn && IsRefreshTokenValid(refreshToken, loginDateTime);
        }
    }
}
