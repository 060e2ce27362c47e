namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Guides of the show me how it works screens.
    /// </summary>
    public enum ShowMeHowItWorksType
    {
        DeliveryPreferences,
        DeliveryPreferencesPreview,
        ProofOfPosting,
        Redelivery,
        SendAnItemJourney,
        SendAnItemPreview,
        TrackAnItem,
        TrackAnItemPreview
    }
}
