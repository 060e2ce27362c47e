namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// One row of a GenericListAdapter: its title and the icon at its right end (0 for none).
    /// </summary>
    public class GenericListAdapterModel
    {
        public string Title { get; set; }
        public int RightIconResourceId { get; set; }
    }
}
