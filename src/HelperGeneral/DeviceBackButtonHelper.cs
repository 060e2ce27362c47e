/*
 * Keeps one platform back callback per action in a dictionary, so an action can later be
 * unregistered from whichever dispatcher took it. RegisterCallback picks the dispatcher by OS
 * version; RemoveCallbacks finds the callback by its action and undoes it according to its type.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.Activity;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Routes the device Back button to an action: through the back-invoked dispatcher from
    /// Android 13, through the back-pressed dispatcher before it.
    /// </summary>
    public class DeviceBackButtonHelper
    {
        private const int PriorityDefault = 0;
        private readonly Activity activity;
        private readonly Dictionary<Action, Java.Lang.Object> callbacks = new Dictionary<Action, Java.Lang.Object>();

        public DeviceBackButtonHelper(Activity activity)
        {
            this.activity = activity;
        }

        public void RegisterCallback(Action backClickedAction)
        {
            // A null action, or one already registered, is ignored, so one action never gets two
            // callbacks.
            if (backClickedAction == null || callbacks.ContainsKey(backClickedAction))
                return;

            // Below Tiramisu, an activity that is not a ComponentActivity gets nothing registered
            // or stored.
            if (VersionHelper.CheckSystemVersion(BuildVersionCodes.Tiramisu))
            {
                var callback = new BackInvokedCallbackHelper(backClickedAction);
                activity.OnBackInvokedDispatcher.RegisterOnBackInvokedCallback(PriorityDefault, callback);
                callbacks[backClickedAction] = callback;
            }
            else if (activity is ComponentActivity componentActivity)
            {
                var callback = new BackPressedCallbackHelper(backClickedAction);
                componentActivity.OnBackPressedDispatcher.AddCallback(componentActivity, callback);
                callbacks[backClickedAction] = callback;
            }
        }

        public void RemoveCallbacks(Action backClickedAction)
        {
            if (backClickedAction == null || !callbacks.Remove(backClickedAction, out var callback))
                return;

            // An invoked callback is unregistered from the activity's dispatcher; a pressed
            // callback removes itself.
            if (callback is BackInvokedCallbackHelper invokedCallback)
                activity.OnBackInvokedDispatcher.UnregisterOnBackInvokedCallback(invokedCallback);
            else if (callback is BackPressedCallbackHelper pressedCallback)
                pressedCallback.Remove();
        }
    }
}
