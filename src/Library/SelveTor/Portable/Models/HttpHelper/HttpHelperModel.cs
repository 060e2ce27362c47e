using System;

namespace Library.SelveTor.Portable.Models.HttpHelper
{
    /// <summary>
    /// What a request needs from the login state: the API client id and secret (sent only when
    /// set) and, inside the logged-in area, the access token.
    /// </summary>
    public class HttpHelperModel
    {
        public string XIbmClientId { get; set; }

        public string XIbmClientSecret { get; set; }

        public string AccessToken { get; set; }

        public string TokenType { get; set; }

        public DateTime AccessTokenDateTime { get; set; }

        public double AccessTokenExpiresIn { get; set; }

        public string RefreshToken { get; set; }

        public DateTime RefreshTokenDateTime { get; set; }

        public bool KeepMeLoggedIn { get; set; }

        /// <summary>
        /// True when the user is logged in, so the access token goes with the request.
        /// </summary>
        public bool IsInsideLoggedInArea { get; set; }

        public bool ProtectedJourney { get; set; }
    }
}
