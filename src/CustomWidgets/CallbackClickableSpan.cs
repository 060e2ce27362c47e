using System;
using Android.Text.Style;
using Android.Views;

namespace SelveTor.Droid.CustomWidgets
{
    /// <summary>
    /// A clickable part of a text that runs the given action when tapped.
    /// </summary>
    public class CallbackClickableSpan : ClickableSpan
    {
        private readonly Action action;

        public CallbackClickableSpan(Action action)
        {
            this.action = action;
        }

        public override void OnClick(View widget)
        {
            action?.Invoke();
        }
    }
}
