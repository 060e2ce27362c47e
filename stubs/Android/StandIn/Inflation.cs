// Stand-in for the Android platform: the layout inflater's work. Reads Resources/layout/<name>.xml beside the app
// and builds the view tree; framework tags map to the stand-in's classes, full class names (Java or .NET form) to
// View types found by reflection in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace StandIn
{
    internal sealed class XmlAttributeSet : IAttributeSet
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly XAttribute[] attributes;

        public XmlAttributeSet(XElement element)
        {
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        }

        public int AttributeCount => attributes.Length;

        public string GetAttributeName(int index) => attributes[index].Name.LocalName;

        public string GetAttributeValue(int index) => attributes[index].Value;

        /// <summary>A null or app namespace matches app attributes first; "android:x" names an android one.</summary>
        public string GetAttributeValue(string namespaceUri, string name)
        {
            if (name.StartsWith("android:"))
            {
                namespaceUri = AndroidNs;
                name = name.Substring(8);
            }
            if (namespaceUri == AndroidNs)
            {
                return attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == AndroidNs)?.Value;
            }
            return (attributes.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName != AndroidNs)
                ?? attributes.FirstOrDefault(a => a.Name.LocalName == name))?.Value;
        }

        /// <summary>An android: attribute with resource references to values resolved.</summary>
        public string Android(string name) => Values.Resolve(GetAttributeValue(AndroidNs, name));
    }

    internal static class Inflation
    {
        private static Dictionary<string, Type> viewTypes;

        /// <summary>An android: attribute of an inflated element, or null (also for views made in code).</summary>
        public static string Android(this IAttributeSet attrs, string name) => (attrs as XmlAttributeSet)?.Android(name);

        /// <summary>The View-level attributes, applied by View's (Context, IAttributeSet) constructor.</summary>
        public static void Apply(View view, IAttributeSet attrs)
        {
            if (attrs is not XmlAttributeSet a)
            {
                return;
            }
            // Only the View attributes read below take effect; others that Android's View
            // constructor reads, such as padding or minHeight, are ignored in this stub.
            if (a.GetAttributeValue("http://schemas.android.com/apk/res/android", "id") is string id)
            {
                view.Id = Values.RefId(id) is var v and not 0 ? v : -1;
            }
            switch (a.Android("visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            if (a.Android("enabled") == "false")
            {
                view.Enabled = false;
            }
            if (a.Android("clickable") is string c)
            {
                view.Clickable = c == "true";
            }
            if (a.Android("contentDescription") is string d)
            {
                view.ContentDescription = d;
            }
            if (a.Android("importantForAccessibility") is string i)
            {
                view.ImportantForAccessibility = i switch
                {
                    "yes" => ImportantForAccessibility.Yes,
                    "no" => ImportantForAccessibility.No,
                    "noHideDescendants" => ImportantForAccessibility.NoHideDescendants,
                    _ => ImportantForAccessibility.Auto,
                };
            }
            if (a.Android("alpha") is string al && float.TryParse(al, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f))
            {
                view.Alpha = f;
            }
            if (a.GetAttributeValue("http://schemas.android.com/apk/res/android", "background") is string bg)
            {
                if (bg.StartsWith("#") || bg.StartsWith("@color/"))
                {
                    view.SetBackgroundColor(new Android.Graphics.Color(Values.ParseColor(bg)));
                }
                else if (Values.RefId(bg) is var bgId and not 0)
                {
                    view.SetBackgroundResource(bgId);
                }
            }
        }

        public static View Inflate(Context context, int layoutId, ViewGroup root, bool attach)
        {
            // A layout id with no file throws InflateException in this stub, whereas Android's
            // resource lookup throws Resources.NotFoundException.
            string file = ResourceIds.FileOf(layoutId)
                ?? throw new InflateException($"No layout file for resource 0x{layoutId:x} ({ResourceIds.NameOf(layoutId)}) under {ResourceIds.ResourcesDirectory}");
            XElement element;
            try
            {
                element = XDocument.Load(file).Root;
            }
            catch (System.Xml.XmlException e)
            {
                throw new InflateException($"{file}: {e.Message}");
            }
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attach)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(context, element, root, file);
                return root;
            }
            var view = Create(context, element, root, file);
            if (root != null && attach)
            {
                root.AddView(view, view.LayoutParameters);
                return root;
            }
            return view;
        }

        private static void InflateChildren(Context context, XElement parent, ViewGroup group, string file)
        {
            foreach (var e in parent.Elements())
            {
                string tag = e.Name.LocalName;
                // The <requestFocus> and <tag> elements are skipped here, unlike Android, which
                // moves focus to the parent or sets a keyed tag on it.
                if (tag == "requestFocus" || tag == "tag")
                {
                    continue;
                }
                if (group == null)
                {
                    throw new InflateException($"{file}: <{parent.Name.LocalName}> is not a ViewGroup but has children");
                }
                if (tag == "include")
                {
                    int id = Values.RefId((string)e.Attribute("layout"));
                    int count = group.ChildCount;
                    Inflate(context, id, group, true);
                    // Only android:id and android:visibility carry over from <include>; its
                    // layout_width, layout_height and other layout_ attributes are ignored, unlike
                    // Android, which applies them to the included view.
                    if (group.ChildCount == count + 1)
                    {
                        var included = group.GetChildAt(count);
                        var a = new XmlAttributeSet(e);
                        if (a.GetAttributeValue("http://schemas.android.com/apk/res/android", "id") is string iid)
                        {
                            included.Id = Values.RefId(iid);
                        }
                        if (a.Android("visibility") is string vis)
                        {
                            included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                        }
                    }
                    continue;
                }
                var child = Create(context, e, group, file);
                group.AddView(child, child.LayoutParameters);
            }
        }

        private static View Create(Context context, XElement e, ViewGroup parent, string file)
        {
            string name = e.Name.LocalName;
            if (name == "view")
            {
                name = (string)e.Attribute("class");
            }
            var attrs = new XmlAttributeSet(e);
            // <fragment> becomes an empty FrameLayout and no fragment is created, unlike Android,
            // where the activity's fragment manager instantiates the class given by android:name.
            Type type = name is "fragment" or "androidx.fragment.app.FragmentContainerView" ? typeof(Android.Widget.FrameLayout) : FindViewType(name)
                ?? throw new InflateException($"{file}: no view class for <{name}>");
            View view;
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                view = ctor != null
                    ? (View)ctor.Invoke(new object[] { context, attrs })
                    : (View)Activator.CreateInstance(type, context);
            }
            catch (TargetInvocationException t)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.InnerException).Throw();
                throw;
            }
            if (name is "fragment" or "androidx.fragment.app.FragmentContainerView" && view.Id == -1)
            {
                Apply(view, attrs);
            }
            int w = Size(attrs.Android("layout_width")), h = Size(attrs.Android("layout_height"));
            // With no parent the view still gets MarginLayoutParams, unlike Android, which leaves
            // a view inflated without a root without layout parameters.
            view.LayoutParameters = parent != null ? parent.CreateLayoutParams(w, h, attrs) : new ViewGroup.MarginLayoutParams(w, h);
            InflateChildren(context, e, view as ViewGroup, file);
            return view;
        }

        /// <summary>
        /// A missing layout_width or layout_height means wrap_content in this stub, while Android
        /// throws because both must be supplied.
        /// </summary>
        private static int Size(string s) => s switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            _ => (int)Values.ParseDimension(s),
        };

        public static Type FindViewType(string name)
        {
            if (viewTypes == null || !viewTypes.ContainsKey(name.ToLowerInvariant()))
            {
                viewTypes = BuildViewTypes();
            }
            if (viewTypes.TryGetValue(name.ToLowerInvariant(), out var t))
            {
                return t;
            }
            // .NET for Android names the app's own classes crc64<hash>.Name in layouts.
            string simple = name.Substring(name.LastIndexOf('.') + 1);
            var matches = viewTypes.Values.Distinct().Where(x => x.Name == simple && x.Assembly != typeof(View).Assembly).ToList();
            return matches.Count == 1 ? matches[0] : null;
        }

        private static Dictionary<string, Type> BuildViewTypes()
        {
            var map = new Dictionary<string, Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException r)
                {
                    types = r.Types.Where(x => x != null).ToArray();
                }
                foreach (var t in types.Where(x => typeof(View).IsAssignableFrom(x) && !x.IsAbstract && x.FullName != null))
                {
                    string full = t.FullName.Replace('+', '$');
                    map.TryAdd(full.ToLowerInvariant(), t);
                    if (t.Namespace is "Android.Widget" or "Android.Views" or "Android.Webkit")
                    {
                        map.TryAdd(t.Name.ToLowerInvariant(), t);
                    }
                    // Java package forms: com.google.android.material.x, com.jkb.slidemenu.x, com.google.android.gms.x
                    map.TryAdd("com." + full.ToLowerInvariant(), t);
                    if (full.StartsWith("Android.Gms."))
                    {
                        map.TryAdd("com.google.android.gms." + full.Substring(12).ToLowerInvariant(), t);
                    }
                }
            }
            return map;
        }

        /// <summary>The attribute names of a styleable (Resource.Styleable.X), as "name" or "android:name".</summary>
        public static string[] StyleableAttributeNames(int[] styleable)
        {
            var names = new string[styleable.Length];
            var root = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+Styleable", false))
                .FirstOrDefault(t => t != null);
            if (root == null)
            {
                return names;
            }
            var fields = root.GetFields(BindingFlags.Public | BindingFlags.Static);
            var array = fields.FirstOrDefault(f => ReferenceEquals(f.GetValue(null), styleable))
                ?? fields.FirstOrDefault(f => f.GetValue(null) is int[] x && x.SequenceEqual(styleable));
            if (array == null)
            {
                return names;
            }
            string prefix = array.Name + "_";
            foreach (var f in fields.Where(f => f.FieldType == typeof(int) && f.Name.StartsWith(prefix)))
            {
                int index = (int)f.GetValue(null);
                if (index >= 0 && index < names.Length)
                {
                    string attr = f.Name.Substring(prefix.Length);
                    names[index] = attr.StartsWith("android_") ? "android:" + attr.Substring(8) : attr;
                }
            }
            return names;
        }
    }
}
