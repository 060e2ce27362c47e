// Stand-in for the Android platform: android.view.animation. Nothing draws, so an animation ends as soon as it starts.
using System;
using Android.Content;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public int ResourceId { get; internal set; }

        public long Duration { get; set; }

        internal virtual void RunOn(View view) { }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new() { ResourceId = id };
    }

    public interface IInterpolator
    {
        float GetInterpolation(float input);
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }
}
