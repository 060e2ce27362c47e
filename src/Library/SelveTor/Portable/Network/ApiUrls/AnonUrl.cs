/*
 * Builds the token path of the anon API under the base address.
 */
namespace Library.SelveTor.Portable.Network.ApiUrls
{
    public static class AnonUrl
    {
        public static string GetTokenUrl() => BaseUrl.Page("anon/v1/token");
    }
}
