namespace Library.SelveTor.Portable.Interfaces.Redelivery
{
    /// <summary>
    /// The screen that owns the redelivery office map; the map keeps it as iRedeliveryOffset.
    /// </summary>
    public interface IRedeliveryOffset
    {
    }
}
