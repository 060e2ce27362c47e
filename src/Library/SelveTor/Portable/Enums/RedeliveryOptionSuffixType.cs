namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Suffixes of the redelivery option analytics and texts.
    /// </summary>
    public enum RedeliveryOptionSuffixType
    {
        BackDoorPorch,
        DeliverToAnotherAddress,
        DrivewayOutOfSight,
        anotherAddressInflight,
        deliveryOfficeInflight,
        deliveryToMyAddressInflight,
        neighbourInflight,
        postOfficeInflight,
        renotifyInflight,
        safePlaceInflight
    }
}
