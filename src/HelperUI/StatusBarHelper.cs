/*
 * Sets the status bar colour and the matching icon contrast: red and custom colours get light
 * icons, white gets dark icons. Each setter first prepares the window through GetCurrentWindow. It
 * then uses the WindowInsetsController on versions above Android R and the older
 * SystemUiVisibility flags otherwise. A null activity or window makes a call do nothing.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperUI
{
    public static class StatusBarHelper
    {
        public static void SetRedStatusBar(Activity activity)
        {
            Window window = GetCurrentWindow(activity);

            window?.SetStatusBarColor(ColorHelper.RedHexD40918);

            // Above R means API 31 and up. Passing 0 as the value with LightStatusBars as the mask
            // clears only that flag, which gives light icons.
            if ((int)Build.VERSION.SdkInt > (int)BuildVersionCodes.R)
            {
                activity?.Window?.DecorView?.WindowInsetsController?.SetSystemBarsAppearance(0,
                    (int)WindowInsetsControllerAppearance.LightStatusBars);
            }
            else
            {
                if (window?.DecorView != null)
                {
                    // Setting 0 clears every system UI visibility flag on the decor view, not only
                    // the light status bar flag.
                    window.DecorView.SystemUiVisibility = 0;
                }
            }
        }

        public static void SetWhiteStatusBar(Activity activity)
        {
            Window window = GetCurrentWindow(activity);
            window?.SetStatusBarColor(ColorHelper.WhiteHexFFFFFF);

            if ((int)Build.VERSION.SdkInt > (int)BuildVersionCodes.R)
            {
                // Using LightStatusBars as both value and mask turns dark icons on for the white
                // background.
                window?.DecorView?.WindowInsetsController?.SetSystemBarsAppearance(
                    (int)WindowInsetsControllerAppearance.LightStatusBars,
                    (int)WindowInsetsControllerAppearance.LightStatusBars);
            }
            else
            {
                if (window?.DecorView != null)
                {
                    window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                }
            }
        }

        public static void SetCustomColourStatusBar(Activity activity, Android.Graphics.Color color)
        {
            Window window = GetCurrentWindow(activity);

            window?.SetStatusBarColor(color);

            if ((int)Build.VERSION.SdkInt > (int)BuildVersionCodes.R)
            {
                activity?.Window?.DecorView?.WindowInsetsController?.SetSystemBarsAppearance(0,
                    (int)WindowInsetsControllerAppearance.LightStatusBars);
            }
            else
            {
                if (window?.DecorView != null)
                {
                    window.DecorView.SystemUiVisibility = 0;
                }
            }
        }

        /// <summary>
        /// Translucent status must be cleared and system bar background drawing enabled, or the
        /// colour the callers set does not show.
        /// </summary>
        private static Window GetCurrentWindow(Activity activity)
        {
            Window window = activity?.Window;
            window?.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window?.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            return window;
        }
    }
}
