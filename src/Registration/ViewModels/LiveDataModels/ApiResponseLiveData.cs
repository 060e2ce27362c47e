namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// The outcome of a view model's API call: success, or the message (and code) to show.
    /// </summary>
    public class ApiResponseLiveData : Java.Lang.Object
    {
        public bool IsSuccess { get; }
        public string ErrorMessage { get; }
        public string ErrorCode { get; }

        public ApiResponseLiveData(bool success, string errorMessage = null, string errorCode = null)
        {
            IsSuccess = success;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }
    }
}
