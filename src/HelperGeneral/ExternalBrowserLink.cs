/*
 * Maps a link type to its help page address and hands that address to the link helper as soon as
 * the object is built; GetUrl is static, so the address can be read without opening anything.
 */
using Android.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Opens one of the help pages that are read in the browser, not in the app.
    /// </summary>
    public class ExternalBrowserLink
    {
        /// <summary>
        /// Building the object is the whole action: the page opens at once and no state is kept.
        /// </summary>
        public ExternalBrowserLink(Activity activity, ExternalBrowserLinkType type)
        {
            LinkHelper.OpenUrl(activity, GetUrl(type));
        }

        public static string GetUrl(ExternalBrowserLinkType type)
        {
            switch (type)
            {
                case ExternalBrowserLinkType.AcceptableIdAtPostOffice:
                    return UrlStringResource.bring_right_id;
                case ExternalBrowserLinkType.ManageDeliveries:
                    return BaseUrl.Page("help/manage-deliveries");
                case ExternalBrowserLinkType.RedeliveryCantBeDelivered:
                    return BaseUrl.Page("help/redelivery/cant-be-delivered");
                case ExternalBrowserLinkType.RedeliveryHelpAndAdvice:
                    return BaseUrl.Page("help/redelivery");
                case ExternalBrowserLinkType.RedeliveryLostCard:
                    return BaseUrl.Page("help/redelivery/lost-card");
                // Any type not listed above gets the something-for-you card page.
                default:
                    return BaseUrl.Page("help/something-for-you-card");
            }
        }
    }
}
