// Stand-in for AndroidX Activity: ComponentActivity (Lifecycle, ViewModelStore, OnBackPressedDispatcher, activity
// results) and the back-pressed callbacks, which take the Back key before the activity's own OnBackPressed.
using System;
using System.Collections.Generic;
using Android.Runtime;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Lifecycle;
using LifecycleState = AndroidX.Lifecycle.Lifecycle.State;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner, IViewModelStoreOwner, IActivityResultCaller
    {
        private readonly LifecycleRegistry lifecycle = new();
        private ViewModelStore viewModelStore;
        private OnBackPressedDispatcher onBackPressedDispatcher;

        public ComponentActivity() { }

        public ComponentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;

        public ViewModelStore ViewModelStore => viewModelStore ??= new ViewModelStore();

        public OnBackPressedDispatcher OnBackPressedDispatcher => onBackPressedDispatcher ??= new OnBackPressedDispatcher(BackFallback);

        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();

        /// <summary>What Back does when no callback takes it: the activity finishes.</summary>
        internal virtual void BackFallback() => Finish();

        /// <summary>
        /// Registration is accepted at any lifecycle state, unlike AndroidX, which throws once the
        /// owner is STARTED.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback) =>
            new ActivityResultLauncher(contract, callback);

        internal override void LifecycleChanged()
        {
            lifecycle.MoveTo(State switch
            {
                Stage.Created or Stage.Stopped => LifecycleState.Created,
                Stage.Started or Stage.Paused => LifecycleState.Started,
                Stage.Resumed => LifecycleState.Resumed,
                Stage.Destroyed => LifecycleState.Destroyed,
                _ => LifecycleState.Initialized,
            });
            // The store is cleared on every destroy, unlike AndroidX, which keeps it across a
            // configuration change.
            if (State == Stage.Destroyed)
            {
                viewModelStore?.Clear();
            }
        }
    }

    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        internal OnBackPressedDispatcher Dispatcher;

        protected OnBackPressedCallback(bool enabled) { Enabled = enabled; }

        public bool Enabled { get; set; }

        public abstract void HandleOnBackPressed();

        public void Remove() => Dispatcher?.Callbacks.Remove(this);
    }

    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        internal readonly List<OnBackPressedCallback> Callbacks = new();
        private readonly Action fallback;

        internal OnBackPressedDispatcher(Action fallback) { this.fallback = fallback; }

        /// <summary>
        /// Adding without an owner is private here, unlike AndroidX, where addCallback(callback) is
        /// public.
        /// </summary>
        private void AddCallback(OnBackPressedCallback onBackPressedCallback)
        {
            onBackPressedCallback.Dispatcher = this;
            Callbacks.Add(onBackPressedCallback);
        }

        /// <summary>The callback leaves when the owner is destroyed.</summary>
        public void AddCallback(ILifecycleOwner owner, OnBackPressedCallback onBackPressedCallback)
        {
            if (owner.Lifecycle is not LifecycleRegistry registry || registry.CurrentState == LifecycleState.Destroyed)
            {
                return;
            }
            // The callback stays registered from now until the owner is destroyed, unlike
            // AndroidX, which adds it on each start and drops it on each stop.
            AddCallback(onBackPressedCallback);
            registry.Changed += state =>
            {
                if (state == LifecycleState.Destroyed)
                {
                    onBackPressedCallback.Remove();
                }
            };
        }

        /// <summary>The last enabled callback handles Back; with none, the activity's own OnBackPressed (finish) runs.</summary>
        public void OnBackPressed()
        {
            var callback = Callbacks.FindLast(c => c.Enabled);
            if (callback != null)
            {
                callback.HandleOnBackPressed();
            }
            else
            {
                fallback();
            }
        }
    }
}
