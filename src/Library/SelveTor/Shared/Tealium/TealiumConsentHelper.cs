using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;

namespace Library.SelveTor.Shared.Tealium
{
    /// <summary>
    /// The cookie consent categories the user agreed to, kept in preferences and passed on to the
    /// app's web pages.
    /// </summary>
    public static class TealiumConsentHelper
    {
        private const string ConsentCategoriesKey = "TealiumConsentCategories";
        private const string ConsentedToAllKey = "TealiumConsentedToAll";
        private const string CloudIdKey = "TealiumCloudId";

        private static ISharedPreferences Preferences => AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        /// <summary>
        /// The dialog asks until the user has saved a choice.
        /// </summary>
        public static bool ShouldShowDialog(Application application) => !Preferences.Contains(ConsentCategoriesKey);

        public static void SaveUserConsentCategories(Application application, List<int> categoryIds, bool consentedToAll)
        {
            Preferences.Edit().PutString(ConsentCategoriesKey, string.Join(",", categoryIds ?? new List<int>()))
                .PutBoolean(ConsentedToAllKey, consentedToAll).Apply();
        }

        public static int[] GetUserConsentCategoryIds(Application application)
        {
            return (Preferences.GetString(ConsentCategoriesKey, null) ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Forgets the saved choice, so the dialog asks again.
        /// </summary>
        public static void PermanentlyRevokeUserConsentCategories_Internal()
        {
            Preferences.Edit().Remove(ConsentCategoriesKey).Remove(ConsentedToAllKey).Apply();
        }

        public static string AppendConsentCategoryIdsToUrl(string url)
        {
            return AppendParameter(url, "consentCategories", string.Join(",", GetUserConsentCategoryIds(Application.Context as Application)));
        }

        /// <summary>
        /// The visitor id that joins the app's and the web pages' analytics; made once per install.
        /// </summary>
        public static string AppendAdobeCloudIdToUrl(string url)
        {
            string cloudId = Preferences.GetString(CloudIdKey, null);
            if (cloudId == null)
            {
                cloudId = Guid.NewGuid().ToString("N");
                Preferences.Edit().PutString(CloudIdKey, cloudId).Apply();
            }
            return AppendParameter(url, "cloudId", cloudId);
        }

        public static string AppendCookieConsentToUrl(string url)
        {
            return AppendParameter(url, "cookieConsent", Preferences.GetBoolean(ConsentedToAllKey, false) ? "all" : "selected");
        }

        /// <summary>Each parameter is added once: a URL that has it already keeps its value.</summary>
        private static string AppendParameter(string url, string name, string value)
        {
            if (string.IsNullOrEmpty(url) || Regex.IsMatch(url, "[?&]" + name + "="))
            {
                return url;
            }
            return url + (url.Contains('?') ? "&" : "?") + name + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
