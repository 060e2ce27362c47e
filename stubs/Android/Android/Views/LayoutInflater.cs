// Stand-in for the Android platform: android.view.LayoutInflater (see StandIn.Inflation).
using System;
using Android.Content;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>
        /// Each call builds a new inflater, where Android hands back the context's shared one.
        /// </summary>
        public static LayoutInflater From(Context context) => new(context);

        public LayoutInflater CloneInContext(Context newContext) => new(newContext);

        public static LayoutInflater FromContext(Context context) => new(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => StandIn.Inflation.Inflate(Context, resource, root, attachToRoot);
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }
}
