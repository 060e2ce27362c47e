using System;
using AndroidX.Core.View.Accessibility;

namespace SelveTor.Droid.Accessibility
{
    /// <summary>
    /// An action a screen reader offers on a view (ViewCompat.AddAccessibilityAction), for
    /// example opening or deleting a list row without the swipe.
    /// </summary>
    public class AccCommand : Java.Lang.Object, IAccessibilityViewCommand
    {
        private readonly Action action;

        public AccCommand(Action action)
        {
            this.action = action;
        }

        public bool Perform(Android.Views.View view, AccessibilityViewCommandCommandArguments arguments)
        {
            action?.Invoke();
            return true;
        }
    }
}
