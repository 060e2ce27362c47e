using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>Senders seen in the tracked items and where their logos are.</summary>
    public class SenderLogoMappingModel
    {
        public List<SenderLogoDetails> Senders { get; set; } = new List<SenderLogoDetails>();
    }

    /// <summary>A sender with its logo address and, once fetched, the logo itself.</summary>
    public class SenderLogoDetails
    {
        public string SenderName { get; set; }
        public string SenderLogoUrl { get; set; }
        public byte[] SenderLogo { get; set; }
    }
}
