/*
 * Pairs the activity a deep link should open with its reference string, which is empty for link
 * kinds that carry none.
 */
namespace SelveTor.Droid.HelperGeneral
{
    public class AppLinkReferenceData
    {
        public AppLinkReferenceData(Enums.ActivityType activityType, string trackingId)
        {
            ActivityType = activityType;
            TrackingId = trackingId;
        }

        public Enums.ActivityType ActivityType { get; private set; }
        public string TrackingId { get; private set; }
    }
}
