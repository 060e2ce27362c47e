// Stand-in for Sceneform (Google.AR.Sceneform): the AR scene view, its scene graph and frame updates. A frame comes
// only when the stand-in device says `ar-image <name>` (StandIn.Sensors.ArImage).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Google.AR.Core;
using Google.AR.Sceneform.Rendering;

namespace Google.AR.Sceneform
{
    public class FrameTime : Java.Lang.Object
    {
        internal FrameTime(float startSeconds, float deltaSeconds)
        {
            StartSeconds = startSeconds;
            DeltaSeconds = deltaSeconds;
        }

        public float StartSeconds { get; }

        public float DeltaSeconds { get; }
    }

    public class HitTestResult : Java.Lang.Object
    {
        public Node Node { get; set; }

        public float Distance { get; set; }
    }

    public abstract class NodeParent : Java.Lang.Object
    {
        private readonly List<Node> children = new();

        public IList<Node> Children => children;

        /// <summary>
        /// Nothing is checked here, so a node can become a child of itself or of its own
        /// descendant, whereas Sceneform's addChild throws IllegalArgumentException in that case.
        /// </summary>
        public virtual void AddChild(Node child) => child.SetParent(this);

        public virtual void RemoveChild(Node child)
        {
            if (child.Parent == this)
            {
                child.SetParent(null);
            }
        }

        internal void Attach(Node child) => children.Add(child);

        internal void Detach(Node child) => children.Remove(child);
    }

    public class Node : NodeParent
    {
        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        private Renderable renderable;

        public Renderable Renderable
        {
            get => renderable;
            set
            {
                renderable = value;
                RenderableInstance = value == null ? null : new RenderableInstance(value);
            }
        }

        /// <summary>The renderable as placed on this node.</summary>
        public RenderableInstance RenderableInstance { get; private set; }

        public NodeParent Parent { get; private set; }

        public Scene Scene => Parent as Scene ?? (Parent as Node)?.Scene;

        public virtual void SetParent(NodeParent parent)
        {
            Parent?.Detach(this);
            Parent = parent;
            parent?.Attach(this);
        }
    }

    public class AnchorNode : Node
    {
        public AnchorNode() { }

        public AnchorNode(Anchor anchor)
        {
            Anchor = anchor;
        }

        public Anchor Anchor { get; set; }
    }

    public class Scene : NodeParent
    {
        public interface IOnUpdateListener
        {
            void OnUpdate(FrameTime frameTime);
        }

        private readonly List<IOnUpdateListener> listeners = new();

        internal Scene(SceneView view)
        {
            View = view;
        }

        public SceneView View { get; }

        public void AddOnUpdateListener(IOnUpdateListener listener) => listeners.Add(listener);

        public void RemoveOnUpdateListener(IOnUpdateListener listener) => listeners.Remove(listener);

        internal void Update(FrameTime time)
        {
            foreach (var l in listeners.ToList())
            {
                l.OnUpdate(time);
            }
        }
    }

    public class SceneView : global::Android.Views.View
    {
        public SceneView(Context context) : base(context)
        {
            Scene = new Scene(this);
        }

        public SceneView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Scene = new Scene(this);
        }

        public Scene Scene { get; }

        public virtual void Resume() { }

        public virtual void Pause() { }

        public virtual void Destroy() { }
    }

    public class ArSceneView : SceneView
    {
        /// <summary>The AR views with a session, for the device's `ar-image`.</summary>
        public static List<ArSceneView> Live { get; } = new();

        public ArSceneView(Context context) : base(context) { }

        public ArSceneView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Session Session { get; private set; }

        public Frame ArFrame { get; private set; }

        public void SetupSession(Session session)
        {
            Session = session;
            if (!Live.Contains(this))
            {
                Live.Add(this);
            }
        }

        public override void Resume() => Session?.Resume();

        public override void Pause() => Session?.Pause();

        public override void Destroy()
        {
            Live.Remove(this);
            Session?.Close();
        }

        /// <summary>The camera sees the named image: if the session's database knows it, a frame with it updates the scene.</summary>
        public bool See(string imageName)
        {
            var frame = Session?.See(imageName);
            if (frame == null)
            {
                return false;
            }
            ArFrame = frame;
            // The delta is always a fixed 1/30 s (about 0.033) however long ago the previous frame
            // came, whereas Sceneform's FrameTime gives the real time between frames.
            Scene.Update(new FrameTime(StandIn.MainLoop.Now / 1000f, 1 / 30f));
            return true;
        }
    }
}
