/*
 * Opens web links after rewriting them with AppendUrlParameters, which adds query parameters
 * chosen by the URL itself. OpenUrl, GetBrowserIntent and BrowserOpenAsync all use the same
 * rewriting.
 */
using Android.App;
using Android.Content;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.ApiUrls;
using Android.Net;
using System;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Network.HelperNetwork;

namespace SelveTor.Droid.HelperGeneral
{
    class LinkHelper
	{
        public static void OpenUrl(Activity activity,string url)
        {
            activity.StartActivity(GetBrowserIntent(url));
        }

        /// <summary>
        /// Returns true only when opening throws an exception whose text mentions
        /// FeatureNotSupported. A null URL, a normal open or any other exception returns false.
        /// </summary>
        public static bool BrowserOpenAsync(string url, Microsoft.Maui.ApplicationModel.BrowserLaunchMode browserLaunchMode)
        {
            if (url == null) return false;

            url = AppendUrlParameters(url);
           
            try
            {
                Microsoft.Maui.ApplicationModel.Browser.OpenAsync(url, browserLaunchMode);
            }
            catch (Exception e)
            {
                if (e.ToString().Contains("FeatureNotSupported", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }


        public static Intent GetBrowserIntent(string url)
        {
            url = AppendUrlParameters(url);
            return new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
        }

        /// <summary>
        /// The external https prefix is removed first. Each BaseUrl check then runs on the URL as
        /// already changed, so later checks see the parameters that earlier steps added.
        /// </summary>
        public static string AppendUrlParameters(string url)
        {
            url = BaseUrl.RemoveExternalHttpsPrefix(url);

            if (BaseUrl.IsRMAppParamRequired(url)) url = UrlHelper.AppendRmAppFlagToUrl(url);

            if (BaseUrl.IsConsentParamRequired(url)) url = TealiumConsentHelper.AppendConsentCategoryIdsToUrl(url);

            if (BaseUrl.IsAdobeCloudIdParamRequired(url)) url = TealiumConsentHelper.AppendAdobeCloudIdToUrl(url);

            if (BaseUrl.IsInternationalDistributionServicesUrl(url)) url = TealiumConsentHelper.AppendCookieConsentToUrl(url);

            return url;
        }
    }  
}
