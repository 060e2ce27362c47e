// Stand-in for AndroidX Core's ViewCompat: accessibility actions are kept on the view.
using System.Collections.Generic;
using AndroidX.Core.View.Accessibility;

namespace AndroidX.Core.View
{
    public class ViewCompat : Java.Lang.Object
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.View, List<(string Label, IAccessibilityViewCommand Command)>> Actions = new();

        public static int AddAccessibilityAction(Android.Views.View view, string label, IAccessibilityViewCommand command)
        {
            var list = Actions.GetOrCreateValue(view);
            list.Add((label, command));
            // Gives 1, 2, 3 and so on for each view, while AndroidX hands out ids from a limited
            // pool and then returns View.NO_ID.
            return list.Count;
        }
    }
}

namespace AndroidX.Core.View.Accessibility
{
    public interface IAccessibilityViewCommand
    {
        bool Perform(Android.Views.View view, AccessibilityViewCommandCommandArguments arguments);
    }

    public abstract class AccessibilityViewCommandCommandArguments : Java.Lang.Object
    {
    }
}
