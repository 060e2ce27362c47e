/*
 * Declares a void method, GetData, that takes a SwipeController instance.
 */
namespace SelveTor.Droid.RecycleView.Helper
{
	public interface IGuesterDetectorAnalogue
	{
		void GetData(SwipeController swipeController);
	}
}
