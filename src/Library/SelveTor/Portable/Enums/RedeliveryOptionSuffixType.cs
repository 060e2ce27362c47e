namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Suffixes of the redelivery option analytics and texts.
    /// </summary>
    public enum RedeliveryOptionSuffixType
    {
        BackDoorPorch,
        BuildingOrReception,
        ChangeChosenDate,
        ChooseASafeplace,
        DeliverToAnotherAddress,
        DrivewayOutOfSight,
        InflightFutureDeliveryChangeDateTime,
        OtherAddress,
        ThirdPartyReceiver,
        TryMyNeighbour,
        anotherAddressInflight,
        deliveryOfficeInflight,
        deliveryToMyAddressInflight,
        neighbourInflight,
        postOfficeInflight,
        renotifyInflight,
        safePlaceInflight
    }
}
