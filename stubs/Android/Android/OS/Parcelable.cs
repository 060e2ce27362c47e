// Stand-in for the Android platform: android.os.Parcelable (values an Intent or Bundle can carry).
namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }
}
