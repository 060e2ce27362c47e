/*
 * Builds the tracking paths. Calls a guest may make (events, signature, links) go through Path,
 * which picks the protected address or BaseUrl.Page; history, alias, summary, passport and
 * subscription calls always use Page. Every id and query value passes through Escape.
 */
using System;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The tracking API. Guests on a protected journey go through the protected address.
    /// </summary>
    public static partial class TrackingUrl
    {
        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// GetProtectedSelveTorUrl returns the same Address that Page uses, so the two branches
        /// differ only in that Page trims a leading slash from path.
        /// </summary>
        private static string Path(string path, bool protectedJourney) => protectedJourney ? BaseUrl.GetProtectedSelveTorUrl() + "/" + path : BaseUrl.Page(path);

        public static string GetTrackingEvents(string mailPieceId, string postcode, bool protectedJourney)
        {
            // The postcode query is added only when it has text, e.g. id X1 with postcode 'AB1
            // 2CD' gives .../mailpieces/X1/events?postcode=AB1%202CD.
            return Path($"tracking/v1/mailpieces/{Escape(mailPieceId)}/events", protectedJourney)
                + (string.IsNullOrWhiteSpace(postcode) ? string.Empty : "?postcode=" + Escape(postcode));
        }

        public static string GetSignature(string mailPieceId, bool protectedJourney) => Path($"tracking/v1/mailpieces/{Escape(mailPieceId)}/signature", protectedJourney);

        /// <summary>A link of an item's answer: absolute as given, or a path of the API.</summary>
        public static string GetLink(string href, bool protectedJourney) => Uri.IsWellFormedUriString(href, UriKind.Absolute) ? href : Path(href?.TrimStart('/'), protectedJourney);

        public static string GetHistory(int numberOfItems) => BaseUrl.Page($"tracking/v1/mailpieces/history?limit={numberOfItems}");

        /// <summary>
        /// mailPieceIds is escaped as one value, so separators between ids are percent-encoded too.
        /// </summary>
        public static string DeleteHistory(string mailPieceIds) => BaseUrl.Page("tracking/v1/mailpieces/history?mailPieceIds=" + Escape(mailPieceIds));

        public static string GetAlias(string mailPieceId) => BaseUrl.Page($"tracking/v1/mailpieces/history/{Escape(mailPieceId)}/alias");

        /// <summary>The web page with the map of the delivery round.</summary>
        public static string GetLiveTracking(string mailPieceId) => BaseUrl.Page($"tracking/live/{Escape(mailPieceId)}");

        /// <summary>
        /// jwt is the token the history answer carries in TrackingHistoryApiModel.Jwt, escaped as
        /// one query value.
        /// </summary>
        public static string GetSummary(string jwt) => BaseUrl.Page("tracking/v1/mailpieces/summary?jwt=" + Escape(jwt));

        public static string GetHmpoValidate(string panNumber) => BaseUrl.Page($"tracking/v1/hmpo/pan/{Escape(panNumber)}/validate");

        /// <summary>
        /// Same postcode rule as GetTrackingEvents, but always under Page.
        /// </summary>
        public static string GetHmpoEvents(string panNumber, string postcode)
        {
            return BaseUrl.Page($"tracking/v1/hmpo/pan/{Escape(panNumber)}/events")
                + (string.IsNullOrWhiteSpace(postcode) ? string.Empty : "?postcode=" + Escape(postcode));
        }

        public static string GetPushSubscription(string mailPieceId) => BaseUrl.Page($"tracking/v1/subscriptions/push/{Escape(mailPieceId)}");

        /// <summary>
        /// Both the user id and the item id are path segments, each escaped.
        /// </summary>
        public static string GetUpdatesSubscription(string userId, string mailPieceId) => BaseUrl.Page($"tracking/v1/subscriptions/users/{Escape(userId)}/{Escape(mailPieceId)}");
    }
}
