/*
 * Lists transition animations; the default value zero is SlideLeftRight, not None.
 */
namespace SelveTor.Droid.Enums
{
    public enum TransitionAnimationType
    {
        SlideLeftRight,
        SlideUpDown,
        Fade,
        None
    }
}
