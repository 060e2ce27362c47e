// Stand-in for the Android platform: android.view.Window of an activity or a dialog. Its DecorView holds the content
// frame (android.R.id.content) that SetContentView fills; flags, layout and colours are only kept.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        internal const int ContentId = 0x01020002;

        public Window(Context context)
        {
            Context = context;
            var decor = new FrameLayout(context);
            Content = new FrameLayout(context) { Id = ContentId };
            decor.AddView(Content);
            DecorView = decor;
        }

        public Context Context { get; }

        public View DecorView { get; }

        internal ViewGroup Content { get; }

        public WindowManagerLayoutParams Attributes { get; set; } = new();

        /// <summary>
        /// Flags and gravity are kept here apart from Attributes, so Attributes does not show them;
        /// on Android these setters change the window's attributes.
        /// </summary>
        internal WindowManagerFlags Flags { get; private set; }

        internal SoftInput SoftInputMode { get; private set; }

        internal GravityFlags Gravity { get; private set; }

        internal Color StatusBarColor { get; private set; }

        internal Drawable Background { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
    }
}
