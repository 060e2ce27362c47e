using Library.SelveTor.Portable.Network.HelperNetwork;

namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// The progress of a view model's API call, for the screen's loading indicator.
    /// </summary>
    public class ApiStatusLiveData : Java.Lang.Object
    {
        public ApiCallStatus ApiStatus { get; }

        public ApiStatusLiveData(ApiCallStatus apiStatus)
        {
            ApiStatus = apiStatus;
        }
    }
}
