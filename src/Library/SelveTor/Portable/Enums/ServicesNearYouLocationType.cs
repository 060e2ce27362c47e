namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Kinds of location shown by services near you.
    /// </summary>
    public enum ServicesNearYouLocationType
    {
        All,
        DeliveryOffice,
        OnlyPostOffices,
        ParcelForce,
        ParcelPostboxOrLocker,
        ParcelShop,
        Postbox,
        PriorityPostbox,
        StampSpecificPostOffice
    }
}
