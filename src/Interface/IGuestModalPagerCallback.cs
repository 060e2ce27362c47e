/*
 * Declares a callback that passes a pager position for updating the page control.
 */
namespace SelveTor.Droid.Interface
{
    public interface IGuestModalPagerCallback
    {
        void UpdatePageControl(int position);
    }
}
