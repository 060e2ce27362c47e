namespace Library.SelveTor.Portable.Models.Login
{
    /// <summary>
    /// A new access token returned by an account change (for example a password change).
    /// </summary>
    public class AccessTokenResultModel
    {
        public string AccessToken { get; set; }

        public string TokenType { get; set; }
    }
}
