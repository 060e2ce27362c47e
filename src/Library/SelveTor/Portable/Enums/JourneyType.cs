/*
 * Counting starts at AppReview = 1 in declaration order, so 0 matches no member.
 */
namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Journeys an advert or internal link opens.
    /// </summary>
    public enum JourneyType
    {
        AppReview = 1,
        Competition,
        ConsumerCollections,
        CounterfeitStampScanner,
        DeliveryFeedback,
        EasyReturns_CostCalculator,
        ManageAccount,
        MessageCentre,
        More,
        MyAccAddress,
        OtherServices,
        PayAFee,
        ProofOfPostage,
        Redelivery,
        RedirectYourMail,
        SendAnItem,
        ServicesNearYou,
        Stamps,
        Survey,
        /// <summary>
        /// Counting from AppReview = 1, TrackAnItem is 20 and TrackingSurvey is 21.
        /// </summary>
        TrackAnItem,
        TrackingSurvey
    }
}
