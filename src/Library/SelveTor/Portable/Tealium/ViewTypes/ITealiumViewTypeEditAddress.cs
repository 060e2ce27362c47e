namespace Library.SelveTor.Portable.Tealium.ViewTypes
{
    /// <summary>
    /// The events the edit-address sheet records, whichever of its views it shows.
    /// </summary>
    public interface ITealiumViewTypeEditAddress
    {
        TealiumEventType SaveEvent { get; }

        TealiumEventType AddressSearchEvent { get; }

        TealiumEventType CloseEvent { get; }
    }
}
