// Stand-in for .NET for Android's Xamarin.Android.Net: the platform HTTP handler is the plain .NET one.
using System.Net.Http;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : HttpClientHandler
    {
    }
}
