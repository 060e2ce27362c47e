namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Content ids the media API serves embedded digital messages under (not a licence check).
    /// </summary>
    public static class LicenceType
    {
        public const int SightsAndSounds = 1;
    }
}
