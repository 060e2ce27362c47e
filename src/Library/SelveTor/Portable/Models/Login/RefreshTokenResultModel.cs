namespace Library.SelveTor.Portable.Models.Login
{
    /// <summary>
    /// The new access token a refresh returns, with the user's guid and first name.
    /// </summary>
    public class RefreshTokenResultModel
    {
        public string AccessToken { get; set; }

        public string TokenType { get; set; }

        public string ExpiresIn { get; set; }

        public string Guid { get; set; }

        public string FirstName { get; set; }
    }
}
