// Stand-in for Google Material Components' Snackbar: its text is a line on the device's screen; an action is a
// layer with one button the device can tap.
using System;
using Android.Views;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private readonly View view;
        private readonly string text;
        private string actionText;
        private Action<View> action;
        private StandIn.Layer layer;

        private Snackbar(View view, string text)
        {
            this.view = view;
            this.text = text;
        }

        /// <summary>
        /// The duration is ignored, so an action layer stays until it is tapped or dismissed.
        /// Material hides the snackbar after the given length.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration)
            => new(view ?? throw new ArgumentException("No suitable parent found from the given view. Please provide a valid view."), text);

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            actionText = text;
            action = clickHandler;
            return this;
        }

        public void Show()
        {
            StandIn.Screen.AddLine("snackbar", text);
            if (action == null)
            {
                return;
            }
            layer = new StandIn.Layer { Kind = "snackbar", Message = text, Owner = view.Context };
            layer.Back = Dismiss;
            layer.Buttons.Add((actionText, () =>
            {
                Dismiss();
                action(view);
            }));
            StandIn.Screen.Show(layer);
        }

        public void Dismiss()
        {
            if (layer != null)
            {
                StandIn.Screen.Hide(layer);
                layer = null;
            }
        }
    }
}
