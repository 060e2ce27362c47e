// Stand-in for the Android platform: android.view.View (state kept, events raised when the device acts on it).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public partial class View : Java.Lang.Object
    {
        private ViewStates visibility = ViewStates.Visible;
        private bool enabled = true;
        private bool focused;
        private IOnClickListener clickListener;
        private IOnTouchListener touchListener;
        private readonly List<IOnLayoutChangeListener> layoutListeners = new();
        private ViewTreeObserver observer;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            StandIn.Inflation.Apply(this, attrs);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }

        public Resources Resources => Resources.Instance;

        public virtual int Id { get; set; } = -1;

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p)
                {
                    v = p;
                }
                return v;
            }
        }

        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public virtual bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        /// <summary>
        /// Every view starts focusable here; in Android a plain view becomes focusable only once it
        /// is clickable or set so.
        /// </summary>
        public bool Focusable { get; set; } = true;

        public bool FocusableInTouchMode { get; set; }

        public virtual bool Selected { get; set; }

        public bool Pressed { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Elevation { get; set; }

        public float TranslationX { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        public float Rotation { get; set; }

        public float GetX() => Left + TranslationX;

        /// <summary>
        /// TranslationY is not kept, so GetY is Top alone, where Android adds translationY.
        /// </summary>
        public float GetY() => Top;

        public void SetX(float x) => TranslationX = x - Left;

        public const string AutofillHintPhone = "phone";

        public string ContentDescription { get; set; }

        public string[] AutofillHints { get; private set; }

        public void SetAutofillHints(params string[] autofillHints) => AutofillHints = autofillHints;

        /// <summary>No screen reader runs on the stand-in device.</summary>
        public void AnnounceForAccessibility(string text) { }

        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool ClipToOutline { get; set; }

        public void SetClipToOutline(bool clipToOutline) => ClipToOutline = clipToOutline;

        public Drawable Foreground { get; set; }

        public Android.Animation.StateListAnimator StateListAnimator { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        /// <summary>
        /// A controller comes back even for a view outside any window, where Android gives null.
        /// </summary>
        public IWindowInsetsController WindowInsetsController => insets ??= new InsetsController();

        private InsetsController insets;

        public Drawable Background { get; set; }

        public ColorStateList BackgroundTintList { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth => Width;

        public int MeasuredHeight => Height;

        public int MinimumHeight { get; private set; }

                public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public bool IsFocused => focused;

        public virtual bool HasFocus => focused;

        public Android.Views.Animations.Animation Animation { get; private set; }

        /// <summary>
        /// A token is returned even before the view is attached, where Android gives null.
        /// </summary>
        public Android.OS.IBinder WindowToken { get; } = new Token();

        public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid, null);

        public void SetBackgroundDrawable(Drawable d) => Background = d;

        public void SetBackground(Drawable d) => Background = d;

        public void SetMinimumHeight(int h) => MinimumHeight = h;

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public void SetWillNotDraw(bool willNotDraw) { }

        public void SetLayerType(LayerType type, Paint paint) { }

        /// <summary>
        /// Nothing is redrawn or laid out again: these calls do nothing here.
        /// </summary>
        public void Invalidate() { }

        public void PostInvalidate() { }

        public void RequestLayout() { }

        /// <summary>
        /// The Left and Top of each ancestor are summed, and scroll offsets and translations are
        /// ignored; Android takes both into account.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.Left;
                y += v.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public void GetLocationInWindow(int[] location) => GetLocationOnScreen(location);

        /// <summary>The whole screen is visible (no keyboard covers it).</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = Resources.DisplayMetrics.WidthPixels;
            outRect.Bottom = Resources.DisplayMetrics.HeightPixels;
        }

        /// <summary>
        /// Only OnDraw runs here; unlike Android, the background, children and foreground are not
        /// drawn.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        public bool Post(Action action)
        {
            StandIn.MainLoop.Post(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            StandIn.MainLoop.Post(action, delayMillis, this);
            return true;
        }

        public bool RemoveCallbacks(Action action)
        {
            StandIn.MainLoop.Remove(null, action);
            return true;
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            clickListener = l;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        public void AddOnLayoutChangeListener(IOnLayoutChangeListener l) => layoutListeners.Add(l);

        public void RemoveOnLayoutChangeListener(IOnLayoutChangeListener l) => layoutListeners.Remove(l);

        /// <summary>The stand-in's only layout: a view with no size takes the screen's (children too), and its layout-change listeners hear of it.</summary>
        internal void LayOutUnsized()
        {
            if (Width == 0 || Height == 0)
            {
                int oldRight = Right, oldBottom = Bottom;
                Right = Left + Resources.DisplayMetrics.WidthPixels;
                Bottom = Top + Resources.DisplayMetrics.HeightPixels;
                foreach (var l in layoutListeners.ToArray())
                {
                    l.OnLayoutChange(this, Left, Top, Right, Bottom, Left, Top, oldRight, oldBottom);
                }
            }
            for (int i = 0; this is ViewGroup group && i < group.ChildCount; i++)
            {
                group.GetChildAt(i).LayOutUnsized();
            }
        }

        /// <summary>Whether a tap on this view does anything (the device taps only such views).</summary>
        public bool HasClickHandlers => Click != null || clickListener != null || Touch != null || touchListener != null;

        public bool HasLongClickHandlers => LongClick != null;

        /// <summary>
        /// A disabled view ignores PerformClick here, while Android's performClick calls the
        /// listener whatever the enabled state.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (!enabled)
            {
                return false;
            }
            bool handled = false;
            if (clickListener != null)
            {
                clickListener.OnClick(this);
                handled = true;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            // Android's performLongClick does not check the enabled state either.
            if (!enabled)
            {
                return false;
            }
            if (LongClick != null)
            {
                var e = new LongClickEventArgs(true);
                LongClick(this, e);
                return e.Handled;
            }
            return false;
        }

        /// <summary>The touch listener or Touch handlers first; when they do not consume it, OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (enabled && touchListener != null && touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        /// <summary>An up event on a clickable view performs the click; a view that takes focus on touch (an
        /// EditText) is focused by its first tap instead.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || Click != null || clickListener != null;
            // Only the up event matters here: there is no pressed state and no long-press timer,
            // so long presses are never detected, unlike Android.
            if (enabled && clickable && e.Action == MotionEventActions.Up)
            {
                bool focusTaken = Focusable && FocusableInTouchMode && !focused && RequestFocus();
                if (!focusTaken)
                {
                    PerformClick();
                }
            }
            return clickable;
        }

        public virtual bool RequestFocus()
        {
            // Only Focusable and this view's own Visibility are checked; Android also refuses a
            // disabled view and, in touch mode, a view not focusable in touch mode.
            if (!Focusable || visibility != ViewStates.Visible)
            {
                return false;
            }
            if (!focused)
            {
                (RootView.FindFocus())?.SetFocused(false);
                SetFocused(true);
            }
            return true;
        }

        public virtual void ClearFocus()
        {
            if (focused)
            {
                SetFocused(false);
            }
        }

        internal void SetFocused(bool value)
        {
            focused = value;
            OnFocusChanged(value);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
        }

        internal virtual void OnFocusChanged(bool gainFocus) { }

        public virtual View FindFocus() => focused ? this : null;

        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void SendAccessibilityEvent(Accessibility.EventTypes eventType) { }

        public virtual void OnInitializeAccessibilityNodeInfo(Accessibility.AccessibilityNodeInfo info) { }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation?.RunOn(this);
        }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);


        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        protected virtual void OnAttachedToWindow() { }

        /// <summary>
        /// Measured sizes are not kept, so MeasuredWidth and MeasuredHeight report the laid-out
        /// size instead.
        /// </summary>
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }

        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;

        public bool IsAttachedToWindow { get; private set; }

        /// <summary>The view joins a window's tree (an activity's content, a dialog or popup shown).</summary>
        internal void DispatchAttached()
        {
            if (IsAttachedToWindow)
            {
                return;
            }
            IsAttachedToWindow = true;
            OnAttachedToWindow();
            if (this is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++)
                {
                    g.GetChildAt(i).DispatchAttached();
                }
            }
        }

        /// <summary>
        /// No detach callback runs here, unlike Android's onDetachedFromWindow.
        /// </summary>
        internal void DispatchDetached()
        {
            IsAttachedToWindow = false;
            if (this is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++)
                {
                    g.GetChildAt(i).DispatchDetached();
                }
            }
        }

        private sealed class Token : Java.Lang.Object, Android.OS.IBinder
        {
        }

        /// <summary>Keeps the system bars' appearance flags (the status bar is not drawn).</summary>
        private sealed class InsetsController : Java.Lang.Object, IWindowInsetsController
        {
            public int Appearance { get; private set; }

            public void SetSystemBarsAppearance(int appearance, int mask) => Appearance = (Appearance & ~mask) | (appearance & mask);
        }

        public sealed class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public sealed class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public sealed class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnLayoutChangeListener
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }

        public class AccessibilityDelegate : Java.Lang.Object
        {
            public virtual void OnInitializeAccessibilityNodeInfo(View host, Accessibility.AccessibilityNodeInfo info) { }
        }
    }
}
