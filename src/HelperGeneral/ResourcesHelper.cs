using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Resolves colours, dimensions and drawables from resource ids through the given context.
    /// </summary>
    public static class ResourcesHelper
    {
        public static Color GetColor(Context context, int resourceId)
        {
            return new Color(ContextCompat.GetColor(context, resourceId));
        }

        public static ColorStateList GetColorStateList(this Context context, int resourceId)
        {
            return ContextCompat.GetColorStateList(context, resourceId);
        }

        /// <summary>
        /// The dimension in pixels for the current display.
        /// </summary>
        public static float GetDimension(this Context context, int resourceId)
        {
            return context.Resources.GetDimension(resourceId);
        }

        public static Drawable GetDrawable(this Context context, int resourceId)
        {
            return ContextCompat.GetDrawable(context, resourceId);
        }

        /// <summary>
        /// A mutated copy is tinted, so other users of the same drawable keep their colour.
        /// </summary>
        public static Drawable GetDrawableTint(this Context context, int resourceId, Color tint)
        {
            var drawable = GetDrawable(context, resourceId)?.Mutate();
            drawable?.SetTint(tint);
            return drawable;
        }
    }
}
