// Stand-in for the Android platform: android.graphics.drawable.shapes, a namespace the app imports and calls nothing from.
namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }
}
