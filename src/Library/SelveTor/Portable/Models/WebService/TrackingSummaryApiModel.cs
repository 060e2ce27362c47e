using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>Latest state of every item the history token names.</summary>
    public class TrackingSummaryApiModel
    {
        public List<MailPieces> MailPieces { get; set; } = new List<MailPieces>();
    }
}
