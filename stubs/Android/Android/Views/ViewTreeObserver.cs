// Stand-in for the Android platform: android.view.ViewTreeObserver. Nothing lays out, so global-layout
// listeners run once on the main loop after they are added.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> listeners = new();
        private EventHandler globalLayout;
        private bool posted;

        public event EventHandler GlobalLayout
        {
            add
            {
                globalLayout += value;
                Schedule();
            }
            remove => globalLayout -= value;
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l)
        {
            listeners.Add(l);
            Schedule();
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l) => listeners.Remove(l);

        private void Schedule()
        {
            if (posted)
            {
                return;
            }
            posted = true;
            // Every listener still registered runs again whenever another is added, while Android
            // calls them on each layout pass instead.
            StandIn.MainLoop.Post(() =>
            {
                posted = false;
                foreach (var l in listeners.ToArray())
                {
                    l.OnGlobalLayout();
                }
                globalLayout?.Invoke(this, EventArgs.Empty);
            });
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }
}
