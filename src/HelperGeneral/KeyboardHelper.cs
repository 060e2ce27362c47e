/*
 * Shows and hides the soft keyboard and estimates whether it is on screen. The Activity overloads
 * work through the window's current focus, while the Context/EditText overloads target one given
 * field. Hide and Show catch exceptions and print the stack trace instead of throwing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Library.SelveTor.Shared.Helper;

using Android.Widget;

namespace SelveTor.Droid.HelperGeneral
{
    public class KeyboardHelper
    {
        /// <summary>
        /// Moves focus to the user-name field if this layout has one, hides the keyboard for
        /// whatever view then has focus, and finally clears focus from EditTexts directly under the
        /// root view.
        /// </summary>
        public static void DismissKeyboard(Activity activity)
        {
            activity?.FindViewById<EditText>(Resource.Id.aw_user_name_value_et)?.RequestFocus();
            Hide(activity);
            if (activity.Window.DecorView.RootView is ViewGroup root)
            {
                // Only direct children of the root are checked, so an EditText nested inside
                // another layout keeps its focus.
                for (var i = 0; i < root.ChildCount; i++)
                {
                    if ((root.GetChildAt(i) is EditText child) && (child != null))
                    {
                        child.ClearFocus();
                    }
                }
            }
        }

        private static void Hide(Activity activity)
        {
            try
            {
                var imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                // With no focused view there is no window token to hide against, so the keyboard
                // is left as it is.
                if (activity.CurrentFocus != null)
                    imm?.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, 0);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("KeyboardShowHide/Hide(a): " + e.StackTrace);
            }
        }

        /// <summary>
        /// Treats the keyboard as visible when more than a quarter of the root height lies below
        /// the visible frame. With a root of 2000 px, a frame bottom of 1400 leaves 600 &gt; 500,
        /// which gives true; a bottom of 1600 leaves 400, which gives false.
        /// </summary>
        public static bool IsKeyboardVisible(Activity activity)
        {
            Android.Graphics.Rect r = new Android.Graphics.Rect();
            activity.Window.DecorView.GetWindowVisibleDisplayFrame(r);
            int screenHeight = activity.Window.DecorView.RootView.Height;
            return (screenHeight - r.Bottom) > (screenHeight / 4);
        }

        public static void Show(Android.Content.Context context, EditText et)
        {
            if (context == null || et == null)
            {
                return;
            }

            try
            {
                et.RequestFocus();
                var imm = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if (imm != null)
                {
                    // Focus is requested at once, but ShowSoftInput runs 500 ms later through
                    // DelayHelper, using the captured manager and field.
                    DelayHelper.Delay(500, () => { imm.ShowSoftInput(et, 0); });
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Show keyboard et: " + e.StackTrace);
            }
        }

        public static void Hide(Android.Content.Context context, EditText et)
        {
            if (context == null || et == null)
            {
                return;
            }

            try
            {
                if (context.GetSystemService(Context.InputMethodService) is InputMethodManager imm)
                {
                    imm.HideSoftInputFromWindow(et.WindowToken, 0);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Hide Keyboard et: " + e.StackTrace);
            }
        }
    }
}
