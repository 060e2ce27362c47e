using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// Answer of the history request (the user's tracked numbers with their aliases and a token
    /// for the summary request) or of a delete request (the numbers deleted, comma separated).
    /// </summary>
    public class TrackingHistoryApiModel
    {
        public string Jwt { get; set; }
        public string DeletedReferenceNumber { get; set; }
        public List<TrackingHistoryItem> MailPieces { get; set; } = new List<TrackingHistoryItem>();
    }

    public class TrackingHistoryItem
    {
        public string MailPieceId { get; set; }
        public string Alias { get; set; }
    }
}
