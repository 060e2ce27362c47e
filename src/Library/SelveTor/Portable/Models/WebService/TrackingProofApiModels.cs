namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>The recipient's signature (SVG markup) for a delivered item.</summary>
    public class TrackingSignatureApiModel
    {
        public string MailPieceId { get; set; }
        public string RecipientName { get; set; }
        public string SignatureDateTime { get; set; }
        public string Image { get; set; }
    }

    /// <summary>The photo of the safe place an item was left in.</summary>
    public class TrackingSafePlaceApiModel
    {
        public string MailPieceId { get; set; }
        public string LocationText { get; set; }
        public byte[] Image { get; set; }
    }
}
