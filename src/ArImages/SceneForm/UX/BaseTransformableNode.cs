using Google.AR.Sceneform;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    /// <summary>
    /// A node the user can select (and so move, scale or turn) through the transformation system.
    /// </summary>
    public abstract class BaseTransformableNode : Node
    {
        protected BaseTransformableNode(TransformationSystem transformationSystem)
        {
            TransformationSystem = transformationSystem;
        }

        public TransformationSystem TransformationSystem { get; }

        public void Select()
        {
            TransformationSystem.SelectNode(this);
        }
    }

    /// <summary>
    /// A model placed in the scene that the user can select.
    /// </summary>
    public class TransformableNode : BaseTransformableNode
    {
        public TransformableNode(TransformationSystem transformationSystem) : base(transformationSystem)
        {
        }
    }
}
