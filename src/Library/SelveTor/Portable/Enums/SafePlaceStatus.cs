namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Safe place states of the delivery preferences.
    /// </summary>
    public enum SafePlaceStatus
    {
        DpsNotSet,
        NonAvailable,
        Available
    }
}
