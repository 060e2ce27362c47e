/*
 * Builds the redelivery and address lookup paths; every value put into a query or path passes
 * through Escape, so a null becomes empty and characters such as spaces or '&' are
 * percent-encoded. In-flight calls share one prefix, built by MailPiece, with the item's id as a
 * segment.
 */
using System;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The redelivery API: booking a redelivery from a card, and changing an item's delivery while
    /// it is on its way.
    /// </summary>
    public static class RedeliveryUrl
    {
        /// <summary>
        /// Null becomes empty before escaping, since Uri.EscapeDataString throws on null.
        /// </summary>
        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        public static string GetDeliveryDates(string postcode, string dateOnCard) => BaseUrl.Page($"redelivery/v1/dates?postcode={Escape(postcode)}&cardDate={Escape(dateOnCard)}");

        /// <summary>
        /// The two flags go in as C# formats a bool, True or False.
        /// </summary>
        public static string GetOffices(string postcode, bool deliveryOffices, bool postOffices) =>
            BaseUrl.Page($"redelivery/v1/offices?postcode={Escape(postcode)}&deliveryOffices={deliveryOffices}&postOffices={postOffices}");

        public static string GetBookings() => BaseUrl.Page("redelivery/v1/bookings");

        /// <summary>
        /// path is appended unescaped, so callers pass it with any query value already escaped, as
        /// GetOptions does with its postcode.
        /// </summary>
        private static string MailPiece(string mailPieceId, string path) => BaseUrl.Page($"redelivery/v1/inflight/mailpieces/{Escape(mailPieceId)}/{path}");

        public static string GetOptionsAvailability(string mailPieceId) => MailPiece(mailPieceId, "availability");

        public static string GetOptions(string mailPieceId, string postcode) => MailPiece(mailPieceId, "options?postcode=" + Escape(postcode));

        public static string PostOption(string mailPieceId) => MailPiece(mailPieceId, "options");

        public static string GetInflightOffices(string mailPieceId, string postcode, bool deliveryOffices, bool postOffices) =>
            MailPiece(mailPieceId, $"offices?postcode={Escape(postcode)}&deliveryOffices={deliveryOffices}&postOffices={postOffices}");

        public static string GetNeighbour(string postcode, string neighbourPostcode) =>
            BaseUrl.Page($"redelivery/v1/inflight/neighbour?postcode={Escape(postcode)}&neighbourPostcode={Escape(neighbourPostcode)}");

        /// <summary>
        /// AddressFindService uses capture and retrieve: the id of a captured row is passed to
        /// retrieve.
        /// </summary>
        public static string GetAddressCapture(string postcode) => BaseUrl.Page("addressfind/v1/capture?postcode=" + Escape(postcode));

        public static string GetAddressRetrieve(string id) => BaseUrl.Page("addressfind/v1/retrieve?id=" + Escape(id));
    }
}
