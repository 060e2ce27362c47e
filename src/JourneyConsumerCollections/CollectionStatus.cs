/*
 * Provides nine string constants for collection statuses; each value equals its field name, so
 * NotCollected is "NotCollected", and because they are const they are compiled into every caller.
 */
namespace SelveTor.Droid.JourneyConsumerCollections
{
    public static class CollectionStatus
    {
        public const string Attempted = "Attempted";
        public const string Failed = "Failed";
        public const string NotCollected = "NotCollected";
        public const string Collected = "Collected";
        public const string Pending = "Pending";
        public const string Created = "Created";
        public const string OrderPlaced = "OrderPlaced";
        public const string Cancelled = "Cancelled";
        public const string Processing = "Processing";
    }
}
