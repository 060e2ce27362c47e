using Android.App;
using AndroidX.Core.Widget;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Closes the keyboard as soon as the screen's scroll view moves.
    /// </summary>
    public class ScrollListener : Java.Lang.Object, NestedScrollView.IOnScrollChangeListener
    {
        private readonly Activity activity;

        public ScrollListener(Activity activity)
        {
            this.activity = activity;
        }

        public void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            if (scrollY != oldScrollY)
            {
                KeyboardHelper.DismissKeyboard(activity);
            }
        }
    }
}
