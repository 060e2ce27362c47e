using System;
using Android.OS;
using Android.Window;
using Java.Lang;
using Object = Java.Lang.Object;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// A helper class for implementing the back invoked callback for Android SDK versions 33 and above
    /// </summary>
    internal class BackInvokedCallbackHelper : Object, IOnBackInvokedCallback
    {
        private Action backClickedAction;

        public BackInvokedCallbackHelper(Action backClickedAction)
        {
            this.backClickedAction = backClickedAction;
        }

        void IOnBackInvokedCallback.OnBackInvoked()
        {
            this.backClickedAction?.Invoke();
        }
    }
}
