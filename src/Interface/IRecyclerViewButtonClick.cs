/*
 * Declares a click callback that takes a view type id and a variable-length string payload.
 */
namespace SelveTor.Droid.Interface
{
	public interface IRecyclerViewButtonClick
	{
		void ButtonClick(int viewTypeId, params string[] payload);
	}
}
