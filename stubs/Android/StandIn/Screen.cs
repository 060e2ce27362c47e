// Stand-in for the Android platform: what the stand-in device shows besides the top activity's views.
// Dialogs, bottom sheets and popups are layers over the activity; toasts, snackbars, notifications and pages
// opened in the browser are lines the device prints once.
using System;
using System.Collections.Generic;

namespace StandIn
{
    /// <summary>Something shown over the activity (a dialog, a bottom sheet, a popup window).</summary>
    public sealed class Layer
    {
        public string Kind { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>The layer's own view tree, if it has one.</summary>
        public Android.Views.View Root { get; set; }

        /// <summary>Buttons that are not views (an AlertDialog's positive/negative/neutral buttons).</summary>
        public List<(string Text, Action Tap)> Buttons { get; } = new();

        /// <summary>What the Back key does while this layer is on top; null means it is not cancelable.</summary>
        public Action Back { get; set; }

        /// <summary>The activity the layer was shown over.</summary>
        public object Owner { get; set; }
    }

    public static class Screen
    {
        public static List<Layer> Layers { get; } = new();

        /// <summary>Lines shown since the last time the device printed the screen.</summary>
        public static List<string> Lines { get; } = new();

        public static void Show(Layer layer)
        {
            Layers.Remove(layer);
            Layers.Add(layer);
            layer.Root?.DispatchAttached();
        }

        public static void Hide(Layer layer) => Layers.Remove(layer);

        public static void AddLine(string kind, string text) => Lines.Add($"[{kind}] {text}");

        public static void Reset()
        {
            Layers.Clear();
            Lines.Clear();
        }
    }
}
