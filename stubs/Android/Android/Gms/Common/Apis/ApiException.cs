// Stand-in for Google Play services' Android.Gms.Common.Apis: API failures, some resolvable by the user.
using Android.App;

namespace Android.Gms.Common.Apis
{
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(int statusCode, string message = null) : base(statusCode + ": " + message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException(int statusCode, string message = null) : base(statusCode, message) { }

        /// <summary>The stand-in has no resolution screen: the request comes back cancelled.</summary>
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            StandIn.Screen.AddLine("play-services", "resolution " + StatusCode + " not available");
        }
    }
}
