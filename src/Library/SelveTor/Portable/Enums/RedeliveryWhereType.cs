namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Where a redelivery goes.
    /// </summary>
    public enum RedeliveryWhereType
    {
        None,
        DeliverNeighbour,
        DeliverToPostOffice,
        LocalPostOffice,
        NearByAddress,
        OriginalAddress,
        PostOffice,
        NearbyAddress = NearByAddress
    }
}
