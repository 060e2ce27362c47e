// Stand-in for a phone's display: prints the top activity's shown views as indented lines
// (`Type #id "text"`), then the layers over it (dialogs, sheets, popups), then the lines shown since the
// last print (toasts, snackbars, notifications, pages opened in the browser).
using System.Text;
using Android.Views;
using Android.Widget;
using StandIn;

namespace SelveTor.Device
{
    public static class ScreenPrinter
    {
        /// <summary>The layers over the top activity (dialogs, sheets, popups, snackbars), in drawing order.</summary>
        private static List<Layer> ShownLayers() => Screen.Layers.Where(l => l.Owner == null || l.Owner == Activities.Top).ToList();

        public static Layer TopLayer() => ShownLayers().LastOrDefault();

        /// <summary>The views on the screen a touch can reach, in drawing order: the top activity's, then each layer's;
        /// with a dialog or sheet open only its views and those over it, as such a window takes the touches.</summary>
        public static IEnumerable<View> TouchableViews()
        {
            var layers = ShownLayers();
            int modal = layers.FindLastIndex(l => l.Kind is "alert" or "dialog" or "sheet");
            var roots = new List<View>();
            if (modal < 0 && Activities.Top?.Window?.DecorView is View decor && !Activities.InBackground)
            {
                roots.Add(decor);
            }
            roots.AddRange(layers.Skip(Math.Max(modal, 0)).Where(l => l.Root != null).Select(l => l.Root));
            return roots.Where(Input.IsOnScreen).SelectMany(Walk);
        }

        private static IEnumerable<View> Walk(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in Input.ShownChildren(group).SelectMany(Walk))
                {
                    yield return child;
                }
            }
        }

        public static string Print()
        {
            var sb = new StringBuilder();
            var top = Activities.Top;
            if (top == null || Activities.InBackground)
            {
                sb.AppendLine("=== (home screen: the app is not in front) ===");
            }
            else
            {
                sb.AppendLine($"=== {top.GetType().Name} ===");
                if (top.Window?.DecorView is View decor)
                {
                    PrintTree(sb, decor, 0);
                }
            }
            foreach (var layer in ShownLayers())
            {
                sb.AppendLine($"--- {layer.Kind}{(string.IsNullOrEmpty(layer.Title) ? "" : ": " + layer.Title)} ---");
                if (!string.IsNullOrEmpty(layer.Message))
                {
                    sb.AppendLine("  " + layer.Message);
                }
                if (layer.Root != null)
                {
                    PrintTree(sb, layer.Root, 1);
                }
                if (layer.Buttons.Count > 0)
                {
                    sb.AppendLine("  " + string.Join(" ", layer.Buttons.Select(b => $"[{b.Text}]")));
                }
            }
            foreach (var line in Screen.Lines)
            {
                sb.AppendLine(line);
            }
            Screen.Lines.Clear();
            return sb.ToString();
        }

        private static void PrintTree(StringBuilder sb, View view, int depth)
        {
            if (!Input.IsOnScreen(view))
            {
                return;
            }
            string line = Describe(view);
            if (line != null)
            {
                sb.Append(' ', depth * 2).AppendLine(line);
                depth++;
            }
            if (view is Android.Gms.Maps.MapView map && map.Map != null)
            {
                foreach (var mapLine in map.Map.ScreenLines())
                {
                    sb.Append(' ', depth * 2).AppendLine(mapLine);
                }
            }
            if (view is Android.Webkit.WebView web)
            {
                foreach (var (text, href, isLink) in web.Links())
                {
                    sb.Append(' ', depth * 2).AppendLine(href == null ? $"\"{text}\"" : text == "form" ? "form " + href : isLink ? $"link \"{text}\" {href}" : $"button \"{text}\" {href}");
                }
            }
            else if (view is ViewGroup group)
            {
                foreach (var child in Input.ShownChildren(group))
                {
                    PrintTree(sb, child, depth);
                }
            }
        }

        /// <summary>One line for a view worth showing (it has an id or something to read), else null.</summary>
        private static string Describe(View view)
        {
            string id = ResourceIds.NameOf(view.Id);
            var parts = new List<string> { view.GetType().Name };
            if (id != null)
            {
                parts.Add("#" + id);
            }
            bool content = false;
            if (view is TextView text)
            {
                if (!string.IsNullOrEmpty(text.Text))
                {
                    parts.Add($"\"{text.Text.Replace("\n", "\\n")}\"");
                    content = true;
                }
                if (view is EditText && !string.IsNullOrEmpty(text.Hint))
                {
                    parts.Add($"hint=\"{text.Hint}\"");
                    content = true;
                }
                if (!string.IsNullOrEmpty(text.Error))
                {
                    parts.Add($"error=\"{text.Error}\"");
                }
            }
            if (view is CompoundButton check)
            {
                parts.Add(check.Checked ? "[x]" : "[ ]");
                content = true;
            }
            if (view is Android.Webkit.WebView web)
            {
                parts.Add($"url={web.Url}");
                if (!string.IsNullOrEmpty(web.Title))
                {
                    parts.Add($"title=\"{web.Title}\"");
                }
                content = true;
            }
            if (!content && !string.IsNullOrEmpty(view.ContentDescription))
            {
                parts.Add($"desc=\"{view.ContentDescription}\"");
                content = true;
            }
            if (!view.Enabled)
            {
                parts.Add("(disabled)");
            }
            return id != null || content ? string.Join(" ", parts) : null;
        }
    }
}
