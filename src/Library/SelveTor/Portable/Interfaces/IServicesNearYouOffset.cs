namespace Library.SelveTor.Portable.Interfaces
{
    /// <summary>
    /// A services near you screen that can ask for more locations, e.g. when the map is zoomed out.
    /// </summary>
    public interface IServicesNearYouOffset
    {
        void IncreaseOffset(int increase);
    }
}
