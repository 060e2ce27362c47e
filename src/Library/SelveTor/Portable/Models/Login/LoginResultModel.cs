namespace Library.SelveTor.Portable.Models.Login
{
    /// <summary>
    /// The tokens and user details a successful login returns.
    /// </summary>
    public class LoginResultModel
    {
        public string AccessToken { get; set; }

        public string TokenType { get; set; }

        public double ExpiresIn { get; set; }

        public string RefreshToken { get; set; }

        public string Guid { get; set; }

        public string FirstName { get; set; }

        public bool EmailVerified { get; set; } = true;
    }
}
