using SelveTor.Droid;

namespace Library.SelveTor.Portable.SharedResources
{
    /// <summary>
    /// Drawables the shared code names, as resource ids.
    /// </summary>
    public static class DrawableResource
    {
        public static int cta_arrow_white => Resource.Drawable.cta_arrow_white;
    }
}
