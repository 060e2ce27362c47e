// Stand-in for the Android platform: the android.view enums and constants the app uses.
using System;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum ImportantForAccessibility { Auto = 0, Yes = 1, No = 2, NoHideDescendants = 4 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17,
        Start = 8388611, End = 8388613,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5,
        AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2, NotFocusable = 8, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = int.MinValue,
    }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LightStatusBar = 8192 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    [Flags]
    public enum WindowInsetsControllerAppearance { LightStatusBars = 8, LightNavigationBars = 16 }

    public interface IWindowInsetsController
    {
        void SetSystemBarsAppearance(int appearance, int mask);
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, Scroll = 8 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67 }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public int WindowAnimations { get; set; }

        public int X { get; set; }
    }
}

namespace Android.Views.Accessibility
{
    public enum EventTypes { ViewClicked = 1, ViewFocused = 8, ViewHoverEnter = 128, ViewAccessibilityFocused = 32768 }

    public enum Action { Focus = 1, ClearFocus = 2, Select = 4, Click = 16, LongClick = 32, AccessibilityFocus = 64 }
}
