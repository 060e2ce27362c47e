using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.TrackAnItem
{
    /// <summary>
    /// Notices the tracking API adds to an answer about what the caller may see, for example that a
    /// guest must verify the postcode before the proof of delivery.
    /// </summary>
    public class IntegrationFooter
    {
        public List<IntegrationFooterMessage> Warnings { get; set; } = new List<IntegrationFooterMessage>();
    }

    public class IntegrationFooterMessage
    {
        public string WarningCode { get; set; }
        public string WarningDescription { get; set; }
    }
}
