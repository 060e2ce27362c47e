namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Font faces; some are spelt two ways and share one value.
    /// </summary>
    public enum FontFaceType
    {
        Regular,
        Bold,
        Book,
        Demibold,
        IBM_Plex_Sans,
        IBM_Plex_Sans_Bold,
        Italic,
        Medium,
        MediumItalic,
        Normal,
        RMMedium,
        RMRegular,
        RegularBold,
        SFUITextLight,
        SFUITextRegular,
        SelveTorSans_Bold,
        SelveTorSans_Medium,
        SemiBold,
        BOLD = Bold,
        REGULAR = Regular,
        Semibold = SemiBold
    }
}
