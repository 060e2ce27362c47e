using System;
using Library.SelveTor.Portable.Models.WebService;
using System.Text.Json;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// A stored notification: an item a sender told us about, or one the user tracked that has a
    /// delivery estimate. An estimate with a date or window is kept as JSON in EstimatedDeliveryBlobbed.
    /// </summary>
    public class VisitedMailPieces
    {
        [PrimaryKey]
        public string MailPieceId { get; set; }
        public string Alias { get; set; }
        public string StatusCategory { get; set; }
        public string LastEventCode { get; set; }
        public DateTime? LastEventDateTime { get; set; }
        public string CarrierShortName { get; set; }
        public string PostieAliasName { get; set; }
        public bool IsTrackingHistoryItem { get; set; }
        public bool Visited { get; set; }
        public bool IsDeleted { get; set; }
        public bool HasPendingItemEventsBeenTriggered { get; set; }
        public DateTime DateAdded { get; set; }
        public string EstimatedDeliveryBlobbed { get; set; }

        [Ignore]
        public EstimatedDelivery EstimatedDelivery
        {
            get => string.IsNullOrWhiteSpace(EstimatedDeliveryBlobbed) ? new EstimatedDelivery() : JsonSerializer.Deserialize<EstimatedDelivery>(EstimatedDeliveryBlobbed);
            set => EstimatedDeliveryBlobbed = value?.Date == null && value?.StartOfEstimatedWindow == null && value?.EndOfEstimatedWindow == null
                ? null
                : JsonSerializer.Serialize(value);
        }
    }
}
