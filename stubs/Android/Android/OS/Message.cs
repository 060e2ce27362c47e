// Stand-in for the Android platform: android.os.Message (what WebChromeClient.OnCreateWindow is handed).
namespace Android.OS
{
    public sealed class Message : Java.Lang.Object
    {
        public Java.Lang.Object Obj { get; set; }
    }
}
