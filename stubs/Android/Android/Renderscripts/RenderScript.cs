// Stand-in for android.renderscript, which the app imports but calls nothing from.
namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
    }
}
