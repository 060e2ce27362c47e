// Stand-in for the Android platform: android.view.accessibility (no screen reader runs on the stand-in device).
using System.Collections.Generic;
using Android.AccessibilityServices;

namespace Android.Views.Accessibility
{
    public class AccessibilityNodeInfo : Java.Lang.Object
    {
        public List<Action> Actions { get; } = new();

        public void AddAction(Action action) => Actions.Add(action);
    }

    public class AccessibilityManager : Java.Lang.Object
    {
        public bool IsEnabled => false;

        public IList<AccessibilityServiceInfo> GetEnabledAccessibilityServiceList(FeedbackFlags feedbackTypeFlags) => new List<AccessibilityServiceInfo>();
    }
}
