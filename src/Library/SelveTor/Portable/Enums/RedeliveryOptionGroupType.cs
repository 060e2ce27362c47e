namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Groups of redelivery options.
    /// </summary>
    public enum RedeliveryOptionGroupType
    {
        doorstep
    }
}
