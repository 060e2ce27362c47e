namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Kinds of anonymous token, each stored apart with its own expiry.
    /// </summary>
    public enum AnonTokenType
    {
        AnonHmpoToken = 1,
        AnonPennyBlackToken,
        AnonRedelieveryOptionsToken,
        AnonRedilieveryToken,
        AnonSenderLogoToken,
        AnonStampValidateToken,
        AnonTrackingToken,
        AnonUser,
        ArStampCountTimeDetailToken,
        Penny_Black,
        SenderLogo,
        SendersLogoToken,
        StampValidateToken,
        TrackingEvents
    }
}
