// Stand-in for the Android platform: android.view.ContextThemeWrapper, a context with its own theme (inflation uses
// the app's resources either way).
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }

        internal int ThemeResId { get; }
    }
}
