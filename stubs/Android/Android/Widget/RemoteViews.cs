// Stand-in for the Android platform: android.widget.RemoteViews, a notification's custom layout; the texts set on it
// are what the notification shows.
using System.Collections.Generic;

namespace Android.Widget
{
    public class RemoteViews : Java.Lang.Object
    {
        private readonly Dictionary<int, string> texts = new();

        public RemoteViews(string packageName, int layoutId) { }

        internal IEnumerable<string> Texts => texts.Values;

        public void SetTextViewText(int viewId, string text) => texts[viewId] = text;

        public void SetImageViewResource(int viewId, int srcId) { }
    }
}
