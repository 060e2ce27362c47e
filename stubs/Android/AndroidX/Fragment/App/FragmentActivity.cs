// Stand-in for AndroidX Fragment: FragmentActivity, whose SupportFragmentManager moves its fragments with the activity.
using System;
using Android.Runtime;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager fragments;

        public FragmentActivity() { }

        public FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);

        /// <summary>Back pops the fragment back stack first.</summary>
        internal override void BackFallback()
        {
            if (fragments?.PopBackStackImmediate() != true)
            {
                base.BackFallback();
            }
        }

        internal override void LifecycleChanged()
        {
            if (State == Stage.Destroyed || State == Stage.Paused || State == Stage.Stopped)
            {
                fragments?.Dispatch();
                base.LifecycleChanged();
            }
            else
            {
                base.LifecycleChanged();
                fragments?.Dispatch();
            }
        }
    }
}
