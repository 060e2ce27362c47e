// Stand-in for the Android platform: android.view.inputmethod. The soft keyboard is a flag the device can show.
using System;

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The view the soft keyboard was last shown for, or null when it is hidden.</summary>
        internal static View KeyboardFor { get; private set; }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            KeyboardFor = view;
            return view != null;
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            bool shown = KeyboardFor != null;
            KeyboardFor = null;
            return shown;
        }
    }
}
