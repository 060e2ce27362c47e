/*
 * Declares a touch callback that receives a Sceneform hit-test result and a motion event.
 */
using Android.Views;
using Google.AR.Sceneform;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    public interface IBaseGestureRecognizer
    {
        void OnTouch(HitTestResult hitTestResult, MotionEvent motionEvent);
    }
}
