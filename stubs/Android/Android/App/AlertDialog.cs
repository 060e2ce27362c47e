// Stand-in for the Android platform: android.app.AlertDialog, and what alert builders collect (AppCompat's AlertDialog
// builds on it): the title, message and buttons are the layer's; a view set with SetView is its content.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>What a builder collects, shared by the platform's and AppCompat's alert dialogs.</summary>
    internal sealed class AlertParams
    {
        public string Title;
        public string Message;
        public View View;
        public bool Cancelable = true;
        public readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();

        /// <summary>Lays the dialog out as AppCompat does: the custom view, then the button bar
        /// [neutral, spacer, negative, positive] (android:id/button3, -, button2, button1); unset buttons are gone.</summary>
        public void Apply(Dialog dialog)
        {
            var context = dialog.Context;
            dialog.Layer.Title = Title;
            dialog.Layer.Message = Message;
            var panel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            if (View != null)
            {
                panel.AddView(View);
            }
            var bar = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            bar.AddView(MakeButton(dialog, DialogButtonType.Neutral, 0x0102001b));
            bar.AddView(new View(context), new LinearLayout.LayoutParams(0, 0, 1));
            bar.AddView(MakeButton(dialog, DialogButtonType.Negative, 0x0102001a));
            bar.AddView(MakeButton(dialog, DialogButtonType.Positive, 0x01020019));
            panel.AddView(bar);
            dialog.SetContentView(panel);
            dialog.SetCancelable(Cancelable);
        }

        private Button MakeButton(Dialog dialog, DialogButtonType which, int id)
        {
            var button = new Button(dialog.Context) { Id = id };
            button.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            if (Buttons.TryGetValue(which, out var b))
            {
                button.Text = b.Text;
                button.Click += (s, e) =>
                {
                    b.Handler?.Invoke(dialog, new DialogClickEventArgs((int)which));
                    dialog.Dismiss();
                };
            }
            else
            {
                button.Visibility = ViewStates.Gone;
            }
            return button;
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly AlertParams p;

        private AlertDialog(Context context, AlertParams p) : base(context)
        {
            this.p = p;
            Layer.Kind = "alert";
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState) => p.Apply(this);

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly AlertParams p = new();

            public Builder(Context context) { this.context = context; }

            public Builder SetView(View view)
            {
                p.View = view;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(context, p);
        }
    }
}
