namespace Library.SelveTor.Portable.Models.Azure
{
    /// <summary>Whether push messages about an item are now sent, as the subscription services answer.</summary>
    public class MailPieceSubscriptionModel
    {
        public string MailPieceId { get; set; }
        public bool Subscribed { get; set; }
    }
}
