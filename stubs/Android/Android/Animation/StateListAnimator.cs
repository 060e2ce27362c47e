// Stand-in for the Android platform: android.animation.StateListAnimator (press animations; nothing animates).
namespace Android.Animation
{
    public sealed class StateListAnimator : Java.Lang.Object
    {
    }
}
