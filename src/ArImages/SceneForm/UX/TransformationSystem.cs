namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    /// <summary>
    /// Keeps which transformable node is selected (one at a time) and marks it with the selection
    /// visualizer.
    /// </summary>
    public class TransformationSystem
    {
        private readonly SelectionVisualizer selectionVisualizer;

        public TransformationSystem(SelectionVisualizer selectionVisualizer)
        {
            this.selectionVisualizer = selectionVisualizer;
        }

        public BaseTransformableNode SelectedNode { get; private set; }

        public void SelectNode(BaseTransformableNode node)
        {
            if (SelectedNode == node)
            {
                return;
            }
            if (SelectedNode != null)
            {
                selectionVisualizer.RemoveSelectionVisual(SelectedNode);
            }
            SelectedNode = node;
            if (node != null)
            {
                selectionVisualizer.ApplySelectionVisual(node);
            }
        }
    }
}
