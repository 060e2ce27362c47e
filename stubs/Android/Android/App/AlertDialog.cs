// Stand-in for the Android platform: android.app.AlertDialog, and what alert builders collect (AppCompat's AlertDialog
// builds on it): the title, message and buttons are the layer's; a view set with SetView is its content.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    /// <summary>What a builder collects, shared by the platform's and AppCompat's alert dialogs.</summary>
    internal sealed class AlertParams
    {
        public string Title;
        public string Message;
        public View View;
        public bool Cancelable = true;
        public readonly List<(DialogButtonType Which, string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();

        public void Apply(Dialog dialog)
        {
            dialog.Layer.Title = Title;
            dialog.Layer.Message = Message;
            if (View != null)
            {
                dialog.SetContentView(View);
            }
            dialog.SetCancelable(Cancelable);
            foreach (var (which, text, handler) in Buttons)
            {
                dialog.Layer.Buttons.Add((text, () =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs((int)which));
                    dialog.Dismiss();
                }));
            }
        }
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context) { }
    }
}
