// Stand-in for the Android platform: android.accessibilityservice (no services are enabled on the stand-in device).
using System;

namespace Android.AccessibilityServices
{
    [Flags]
    public enum FeedbackFlags { Spoken = 1, Haptic = 2, Audible = 4, Visual = 8, Generic = 16 }

    public class AccessibilityServiceInfo : Java.Lang.Object
    {
    }
}
