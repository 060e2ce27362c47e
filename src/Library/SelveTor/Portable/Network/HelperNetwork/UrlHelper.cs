using System;

namespace Library.SelveTor.Portable.Network.HelperNetwork
{
    public static class UrlHelper
    {
        public const string RmAppParameter = "rmapp=true";

        /// <summary>
        /// Tells the site's pages they are shown by the app; added once.
        /// </summary>
        public static string AppendRmAppFlagToUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url.Contains(RmAppParameter, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return url + (url.Contains('?') ? "&" : "?") + RmAppParameter;
        }
    }
}
