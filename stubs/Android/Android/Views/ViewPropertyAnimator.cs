// Stand-in for the Android platform: android.view.ViewPropertyAnimator. The target values are set on the
// next turn of the main loop, then the end action runs.
using System;

namespace Android.Views
{
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;
        private Action apply = () => { };
        private Java.Lang.IRunnable endAction;
        private bool started;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
            StandIn.MainLoop.Post(Start);
        }

        /// <summary>
        /// The duration is only stored and nothing eases over it, unlike Android, which moves the
        /// values gradually across that time.
        /// </summary>
        public long Duration { get; private set; }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public ViewPropertyAnimator X(float value) => Add(() => view.SetX(value));

        public ViewPropertyAnimator TranslationX(float value) => Add(() => view.TranslationX = value);

        public ViewPropertyAnimator Rotation(float value) => Add(() => view.Rotation = value);

        public ViewPropertyAnimator Alpha(float value) => Add(() => view.Alpha = value);

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable)
        {
            endAction = runnable;
            return this;
        }

        private ViewPropertyAnimator Add(Action a)
        {
            apply += a;
            return this;
        }

        public void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            apply();
            endAction?.Run();
        }
    }
}
