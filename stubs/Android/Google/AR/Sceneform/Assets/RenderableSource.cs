// Stand-in for Sceneform's assets (Google.AR.Sceneform.Assets): where a model comes from.
using Android.Content;

namespace Google.AR.Sceneform.Assets
{
    public class RenderableSource : Java.Lang.Object, Java.Util.Concurrent.ICallable
    {
        public enum SourceType
        {
            Gltf2,
            Glb,
        }

        public global::Android.Net.Uri Uri { get; private set; }

        public SourceType Type { get; private set; }

        public static Builder InvokeBuilder() => new();

        /// <summary>
        /// This gives back the URI itself, not an opened input stream as Sceneform's
        /// RenderableSource does.
        /// </summary>
        public Java.Lang.Object Call() => Uri;

        public class Builder : Java.Lang.Object
        {
            private readonly RenderableSource source = new();

            public Builder SetSource(Context context, global::Android.Net.Uri uri, SourceType type)
            {
                source.Uri = uri;
                source.Type = type;
                return this;
            }

            public RenderableSource Build() => source;
        }
    }
}
