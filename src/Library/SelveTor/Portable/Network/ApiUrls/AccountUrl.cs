namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// Paths of the account API: login and tokens, the account itself, its addresses and delivery
    /// preferences, and the address lookup.
    /// </summary>
    public static class AccountUrl
    {
        public static string Login() => BaseUrl.Page("account/v1/login");

        public static string Users() => BaseUrl.Page("account/v1/users");

        public static string Account(string path) => BaseUrl.Page("account/v1/" + path);

        public static string Preferences(string path) => BaseUrl.Page("preferences/v1/" + path);

        public static string Address(string path) => BaseUrl.Page("address/v1/" + path);
    }
}
