/*
 * Declares a single query that reports whether a transformation is currently in progress.
 */
namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    public interface IBaseTransformationController
    {
        bool IsTransforming();
    }
}
