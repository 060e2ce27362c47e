using System;
using System.IO;
using System.Text.Json;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The one base address every API path and web page of the app hangs off. It comes from the
    /// environment variable SELVETOR_API_BASE_URL when set, else from Assets/settings.json
    /// ("ApiBaseUrl") in the app's folder.
    /// </summary>
    public static class BaseUrl
    {
        public const string EnvironmentVariable = "SELVETOR_API_BASE_URL";

        /// <summary>
        /// Links of the site that must open outside the app carry this scheme; it becomes https.
        /// </summary>
        private const string ExternalHttpsPrefix = "external-https://";

        private static string settingsBaseUrl;

        public static string Address
        {
            get
            {
                string address = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (string.IsNullOrWhiteSpace(address))
                {
                    address = settingsBaseUrl ??= ReadSettings();
                }
                return address.TrimEnd('/');
            }
        }

        private static string ReadSettings()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json");
            using var document = JsonDocument.Parse(File.ReadAllText(path));
            return document.RootElement.GetProperty("ApiBaseUrl").GetString();
        }

        /// <summary>
        /// A page or API path under the base address, e.g. Page("help/contact-us").
        /// </summary>
        public static string Page(string path) => Address + "/" + path.TrimStart('/');

        public static string GetProtectedSelveTorUrl() => Address;

        public static bool IsOwnSite(string url) => url != null && url.StartsWith(Address, StringComparison.OrdinalIgnoreCase);

        public static string RemoveExternalHttpsPrefix(string url)
        {
            return url != null && url.StartsWith(ExternalHttpsPrefix, StringComparison.OrdinalIgnoreCase)
                ? "https://" + url.Substring(ExternalHttpsPrefix.Length)
                : url;
        }

        public static bool IsRMAppParamRequired(string url) => IsOwnSite(url);

        public static bool IsConsentParamRequired(string url) => IsOwnSite(url);

        public static bool IsAdobeCloudIdParamRequired(string url) => IsOwnSite(url);

        public static bool IsInternationalDistributionServicesUrl(string url)
        {
            return url != null && url.StartsWith(Page("international"), StringComparison.OrdinalIgnoreCase);
        }
    }
}
