namespace Library.SelveTor.Portable.Models.WebService.ConsumerCollection
{
    /// <summary>
    /// The collection as it stands after the cancel request.
    /// </summary>
    public class ConsumerCollectionsCancelResponseModel
    {
        public string CollectionId { get; set; }
        public string CollectionStatus { get; set; }
    }
}
