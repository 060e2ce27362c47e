/*
 * Declares a long click callback that takes a view type id and a variable-length string payload.
 */
namespace SelveTor.Droid.Interface
{
	public interface IRecyclerViewButtonLongClick
	{
		void ButtonLongClick(int viewTypeId, params string[] payload);
	}
}
