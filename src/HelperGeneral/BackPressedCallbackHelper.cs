using System;
using AndroidX.Activity;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// A helper class for implementing the OnBackPressedCallback for SDK versions below those of 33 and above
    /// </summary>
    internal class BackPressedCallbackHelper : OnBackPressedCallback
    {
        private Action backClickedAction;

        public BackPressedCallbackHelper(Action backClickedAction, bool enabled = true) : base(enabled)
        {
            this.backClickedAction = backClickedAction;
        }

        public override void HandleOnBackPressed()
        {
            this.backClickedAction?.Invoke();
        }
    }
}
