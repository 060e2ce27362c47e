using Library.SelveTor.Portable.Models.TrackAnItem;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// Answer of the events request: the item with its events, and the footer of notices about
    /// what the caller may see (a guest must verify the postcode before proof of delivery).
    /// </summary>
    public class TrackingEventsApiModel
    {
        public MailPieces MailPieces { get; set; }
        public IntegrationFooter IntegrationFooter { get; set; }
    }
}
