// Stand-in for Sceneform's rendering (Google.AR.Sceneform.Rendering): renderables are built at once (nothing is drawn).
using Android.Content;
using Java.Util.Concurrent;

namespace Google.AR.Sceneform.Rendering
{
    public class Renderable : Java.Lang.Object
    {
    }

    public class RenderableInstance : Java.Lang.Object
    {
        public RenderableInstance(Renderable renderable)
        {
            Renderable = renderable;
        }

        public Renderable Renderable { get; }
    }

    public class ModelRenderable : Renderable
    {
        public Java.Lang.Object Source { get; private set; }

        public static Builder InvokeBuilder() => new();

        public class Builder : Java.Lang.Object
        {
            private Java.Lang.Object source;

            public Builder SetSource(Context context, global::Android.Net.Uri sourceUri)
            {
                source = sourceUri;
                return this;
            }

            public Builder SetSource(Context context, ICallable inputStreamCreator)
            {
                source = inputStreamCreator as Java.Lang.Object;
                return this;
            }

            /// <summary>
            /// The future is already complete and never fails here; Sceneform loads the model
            /// asynchronously.
            /// </summary>
            public CompletableFuture Build() => CompletableFuture.CompletedFuture(new ModelRenderable { Source = source });
        }
    }
}
