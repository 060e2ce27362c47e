/*
 * Declares a row click callback that takes a position and an optional title.
 */
namespace SelveTor.Droid.Interface
{
    public interface IGenericListAdapter
    {
        void RowClicked(int position, string title = null);
    }
}
