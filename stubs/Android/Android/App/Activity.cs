// Stand-in for the Android platform: android.app.Activity. Its lifecycle is driven by StandIn.Activities (the back stack).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        internal enum Stage { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal Stage State = Stage.New;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<Action> PendingResults = new();
        private Android.Views.Window window;
        private bool backTracking;

        public Activity() { }

        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Intent Intent { get; set; }

        public Application Application => Application.Context as Application;

        public bool IsFinishing { get; internal set; }

        public Android.Window.OnBackInvokedDispatcher OnBackInvokedDispatcher { get; } = new();

        public bool IsDestroyed => State == Stage.Destroyed;

        public Android.Views.Window Window => window ??= new Android.Views.Window(this);

        /// <summary>The content frame (android.R.id.content) that SetContentView fills.</summary>
        internal ViewGroup Content => Window.Content;

        public View CurrentFocus => window?.DecorView.FindFocus();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        /// <summary>Called only before a recreation, which this device never does.</summary>
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        /// <summary>A touch goes to the views first; the activity sees what they leave.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>Back is tracked on key down and becomes OnBackPressed on key up, unless an override handled it.</summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
            {
                return false;
            }
            backTracking = true;
            return true;
        }

        internal void DispatchBackKey()
        {
            backTracking = false;
            OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
            if (backTracking)
            {
                backTracking = false;
                OnBackPressed();
            }
        }

        public virtual void SetContentView(View view)
        {
            while (Content.ChildCount > 0)
            {
                Content.RemoveView(Content.GetChildAt(0));
            }
            Content.AddView(view);
        }

        public virtual void SetContentView(int layoutResID)
        {
            while (Content.ChildCount > 0)
            {
                Content.RemoveView(Content.GetChildAt(0));
            }
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        /// <summary>
        /// Setting this only stores the value in this stub; the screen does not rotate and no
        /// configuration change follows, unlike Android.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsTaskRoot => StandIn.Activities.Stack.Count > 0 && StandIn.Activities.Stack[0] == this;

        public T FindViewById<T>(int id) where T : View => window?.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => window?.DecorView.FindViewById(id);

        public virtual void Finish() => StandIn.Activities.Finish(this);

        public void SetResult([GeneratedEnum] Result resultCode) => SetResult(resultCode, null);

        public void SetResult([GeneratedEnum] Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => StandIn.Activities.Start(this, intent, requestCode);

        public void RequestPermissions(string[] permissions, int requestCode) =>
            StandIn.Activities.RequestPermissions(permissions, (p, g) => OnRequestPermissionsResult(requestCode, p, g));

        /// <summary>
        /// In this stub nonRoot is ignored and the result is always true, unlike Android, where
        /// nonRoot false moves the task only when this activity is the task's root and false is
        /// returned when the task is not moved.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            StandIn.Activities.MoveTaskToBack();
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, so no enter or exit animation plays, unlike Android, which
        /// applies the two animations to the next activity transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void RunOnUiThread(Action action)
        {
            if (StandIn.MainLoop.IsMainThread)
            {
                action();
            }
            else
            {
                StandIn.MainLoop.Post(action);
            }
        }

        internal void PerformCreate() { State = Stage.Created; OnCreate(null); LifecycleChanged(); }
        internal void PerformStart() { OnStart(); State = Stage.Started; StandIn.Activities.SetVisible(true); LifecycleChanged(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformResume()
        {
            foreach (var result in PendingResults.ToArray())
            {
                result();
            }
            PendingResults.Clear();
            OnResume();
            State = Stage.Resumed;
            LifecycleChanged();
            window?.DecorView.DispatchAttached();
        }
        internal void PerformPause() { OnPause(); State = Stage.Paused; LifecycleChanged(); }
        internal void PerformStop() { OnStop(); State = Stage.Stopped; LifecycleChanged(); }
        internal void PerformDestroy()
        {
            OnDestroy();
            State = Stage.Destroyed;
            LifecycleChanged();
            window?.DecorView.DispatchDetached();
        }
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Lets AndroidX's activities move their Lifecycle and their fragments with the activity.</summary>
        internal virtual void LifecycleChanged() { }
    }
}
