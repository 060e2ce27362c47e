namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Whether a location is open (or still collecting today), closes soon or is closed; it picks
    /// the colour of the opening message.
    /// </summary>
    public enum ServicesNearYouOpeningType
    {
        Open,
        ClosesSoon,
        Closed
    }
}
