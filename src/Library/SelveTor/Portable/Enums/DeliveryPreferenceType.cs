namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Groups of delivery preference selections the server offers.
    /// </summary>
    public enum DeliveryPreferenceType
    {
        Genus
    }
}
