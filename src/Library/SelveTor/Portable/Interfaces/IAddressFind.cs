namespace Library.SelveTor.Portable.Interfaces
{
    /// <summary>
    /// A screen that lists the addresses found at a postcode and hears which row was picked.
    /// </summary>
    public interface IAddressFind
    {
        void RowSelectedCapture(string id);

        void RowSelectedRetrieve(string id);
    }
}
