/*
 * Marks a selected node by moving one shared footprint node under it, so only one node carries the
 * mark at a time.
 */
using Google.AR.Sceneform;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    /// <summary>
    /// Marks the selected node with a footprint node under it.
    /// </summary>
    public class FootprintSelectionVisualizer : SelectionVisualizer
    {
        private readonly Node footprintNode = new() { Name = "footprint" };

        public void ApplySelectionVisual(BaseTransformableNode node)
        {
            footprintNode.SetParent(node);
        }

        public void RemoveSelectionVisual(BaseTransformableNode node)
        {
            // Detaches only while the mark still sits on this node, so a newer selection keeps its
            // mark.
            if (footprintNode.Parent == node)
            {
                footprintNode.SetParent(null);
            }
        }
    }
}
