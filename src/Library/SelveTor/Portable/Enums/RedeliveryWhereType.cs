namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Where a redelivery goes. The screens name the nearby address and the Post Office each in
    /// more than one way; the names of one choice share its value.
    /// </summary>
    public enum RedeliveryWhereType
    {
        None,
        DeliverNeighbour,
        DeliverToPostOffice,
        OriginalAddress,
        NearByAddress = DeliverNeighbour,
        NearbyAddress = DeliverNeighbour,
        LocalPostOffice = DeliverToPostOffice,
        PostOffice = DeliverToPostOffice
    }
}
