/*
 * Declares a pair of methods that apply and remove the selection visual on a transformable node.
 */
namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    public interface SelectionVisualizer
    {
        void ApplySelectionVisual(BaseTransformableNode node);
        void RemoveSelectionVisual(BaseTransformableNode node);
    }
}
