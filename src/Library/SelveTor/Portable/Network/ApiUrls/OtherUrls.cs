/*
 * Builds the paths of the web journeys, password reset, stamp pages and two tracking calls, each
 * through BaseUrl.Page, so each sits under the one base address with a single slash between.
 */
namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The hybrid (web) journeys opened inside the app.
    /// </summary>
    public static class HybridJourneysUrl
    {
        /// <summary>The journey's first step; callers add "&amp;format=..." to pick the item's format.</summary>
        public static string SendItemUrl() => BaseUrl.Page("hybrid/send/youritem?channel=app");

        public static string MyBasketUrl() => BaseUrl.Page("hybrid/basket");

        public static string BookCollectionUrl() => BaseUrl.Page("hybrid/collection");

        /// <summary>The user's collections, or one of them.</summary>
        public static string ViewCollectionsUrl(string collectionId) => string.IsNullOrWhiteSpace(collectionId)
            ? BaseUrl.Page("hybrid/collections")
            : BaseUrl.Page("hybrid/collections/" + System.Uri.EscapeDataString(collectionId.Trim()));

        public static string PayAFeeUrl() => BaseUrl.Page("hybrid/pay-a-fee");
    }

    public static class ResetPasswordUrl
    {
        public static string GetUrl() => BaseUrl.Page("account/reset-password");
    }

    public static partial class PennyBlackUrl
    {
        /// <summary>
        /// This half of the partial class joins the video and upgrade paths built in the other file
        /// of PennyBlackUrl.
        /// </summary>
        public static string GetStampEnhancementUrl() => BaseUrl.Page("stamps/enhancement");
    }

    public static partial class StampsUrl
    {
        public static string GetShopUrl() => BaseUrl.Page("stamps/shop");
    }

    public static partial class TrackingUrl
    {
        /// <summary>
        /// Unlike GetTrackingEvents of the same class, this never takes the protected address or a
        /// postcode; a null id is escaped as empty.
        /// </summary>
        public static string GetProtectedTrackingEvents(string mailPieceId) => BaseUrl.Page($"tracking/v1/mailpieces/{System.Uri.EscapeDataString(mailPieceId ?? string.Empty)}/events");
    }

    public static class MyTrackedItemsUrl
    {
        /// <summary>
        /// The path carries no user or item id.
        /// </summary>
        public static string GetLoggedInProtectedPendingItemsUrl() => BaseUrl.Page("tracking/v1/mailpieces/pending");
    }
}
