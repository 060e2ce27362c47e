namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// How services near you are searched.
    /// </summary>
    public enum ServicesNearYouSearchType
    {
        Postcode
    }
}
