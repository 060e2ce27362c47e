using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// One tracked item as the tracking API returns it (events, summary or history), plus the
    /// flags the app adds when it merges local "no tracking available" rows and notifications.
    /// </summary>
    public class MailPieces
    {
        public string MailPieceId { get; set; }
        public string Status { get; set; }
        public string Alias { get; set; }
        public string StatusCategory { get; set; }
        public string LastEventCode { get; set; }
        public DateTime? LastEventDateTime { get; set; }
        public string CarrierShortName { get; set; }
        public Summary Summary { get; set; }
        public List<TrackingEvent> Events { get; set; } = new List<TrackingEvent>();
        public Preadvice Preadvice { get; set; }
        public EstimatedDelivery EstimatedDelivery { get; set; }
        public Links Links { get; set; } = new Links();
        public DeliveryInfo DeliveryInfo { get; set; }
        public MailPieceError Error { get; set; }

        /// <summary>False for an item a notification added that the user has not opened yet.</summary>
        public bool HasBeenVisited { get; set; } = true;
        public bool IsSqlItem { get; set; }
        public int SqlId { get; set; } = -1;
        public bool NotInSummaryResponse { get; set; }
    }

    public class Summary
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string StatusDescription { get; set; }
        public string StatusCategory { get; set; }
        public string SummaryLine { get; set; }
        public string LastEventCode { get; set; }
        public string LastEventName { get; set; }
        public string LastEventDateTime { get; set; }
    }

    public class TrackingEvent
    {
        public string EventCode { get; set; }
        public string EventName { get; set; }
        public string EventDateTime { get; set; }
        public string LocationName { get; set; }

        /// <summary>Whether the row shows its details; kept by the app only.</summary>
        [JsonIgnore]
        public bool IsOpen { get; set; }
    }

    public class Preadvice
    {
        public string SenderName { get; set; }
        public string SenderLogo { get; set; }
    }

    /// <summary>
    /// The estimated delivery day and window; the window bounds are times of day ("09:00").
    /// </summary>
    public class EstimatedDelivery
    {
        public DateTime? Date { get; set; }
        public string StartOfEstimatedWindow { get; set; }
        public string EndOfEstimatedWindow { get; set; }
    }

    public class Links
    {
        public Link DeliveryChangeOption { get; set; } = new Link();
        public Link Signature { get; set; }
        public Link SafePlace { get; set; }
    }

    public class Link
    {
        public string Href { get; set; }
    }

    public class DeliveryInfo
    {
        public bool EnableEDWMap { get; set; }
    }

    /// <summary>Why an item of a summary has no tracking (its Status is not "200").</summary>
    public class MailPieceError
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
