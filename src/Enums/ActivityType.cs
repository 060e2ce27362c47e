/*
 * Lists six activity kinds, numbered zero to five in declaration order.
 */
namespace SelveTor.Droid.Enums
{
    public enum ActivityType
    {
        TrackItemActivity,
        ConsumerCollection,
        DownloadApp,
        DeliveryPreferences,
        ProofOfPosting,
        EPop
    }
}
