// Stand-in for android.icu.text, which the app imports but calls nothing from.
namespace Android.Icu.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
    }
}
