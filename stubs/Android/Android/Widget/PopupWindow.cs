// Stand-in for the Android platform: android.widget PopupWindow (a layer over the activity) and Toast (a line on
// the device's screen).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class PopupWindow : Java.Lang.Object
    {
        private StandIn.Layer layer;

        public PopupWindow(View contentView, int width, int height)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
        }

        public View ContentView { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool Focusable { get; set; }

        public bool OutsideTouchable { get; set; }

        public bool IsShowing => layer != null;

        public event EventHandler DismissEvent;

        public void SetBackgroundDrawable(Drawable background) { }

        public void ShowAsDropDown(View anchor) => Show(anchor);

        /// <summary>
        /// The offsets, gravity and location are ignored in this stub, so every overload shows the
        /// popup the same way; Android places it by them.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show(anchor);

        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity) => Show(anchor);

        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Show(parent);

        private void Show(View anchor)
        {
            if (layer != null)
            {
                return;
            }
            layer = new StandIn.Layer
            {
                Kind = "popup",
                Root = ContentView,
                Owner = anchor?.Context,
                Back = Focusable || OutsideTouchable ? Dismiss : null,
            };
            StandIn.Screen.Show(layer);
        }

        public void Dismiss()
        {
            if (layer == null)
            {
                return;
            }
            StandIn.Screen.Hide(layer);
            layer = null;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new(Content.Res.Resources.Instance.GetString(resId));

        public void Show() => StandIn.Screen.AddLine("toast", text);
    }
}
