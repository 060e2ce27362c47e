using System;
using System.Threading.Tasks;
using AndroidX.Lifecycle;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    /// <summary>
    /// Base of the account screens' view models. A Try* call first asks the screen to validate
    /// (FormValidationRequestLiveData); the screen answers through SetFormValid at once, and only a
    /// valid form goes on to the call. Call progress and outcome reach the screen as
    /// ApiStatusLiveData and ApiResponseLiveData.
    /// </summary>
    public abstract class MyAccountBaseViewModel : ViewModel
    {
        protected readonly MutableLiveData ApiStatusLiveData = new MutableLiveData();
        protected readonly MutableLiveData ApiResponseLiveData = new MutableLiveData();
        protected readonly MutableLiveData FormValidationRequestLiveData = new MutableLiveData();
        protected readonly MutableLiveData MyAccountCurrentDetailsLiveData = new MutableLiveData();

        public bool AreAllFieldsValid { get; private set; }

        /// <summary>
        /// A service with the current login tokens, whose progress is passed on as ApiStatusLiveData.
        /// </summary>
        protected MyAccountService myAccountService
        {
            get
            {
                var service = new MyAccountService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(), 30);
                service.OnApiStatusUpdate += (sender, status) => ApiStatusLiveData.PostValue(new ApiStatusLiveData(status));
                return service;
            }
        }

        public LiveData GetApiStatus() => ApiStatusLiveData;

        public LiveData GetApiResponse() => ApiResponseLiveData;

        public LiveData GetFormValidationRequest() => FormValidationRequestLiveData;

        public LiveData GetMyAccountCurrentDetails() => MyAccountCurrentDetailsLiveData;

        public void SetFormValid(bool isValid) => AreAllFieldsValid = isValid;

        /// <summary>
        /// Runs the call only when the screen finds its form valid.
        /// </summary>
        protected async Task ValidateThenAsync(Func<Task> call)
        {
            AreAllFieldsValid = false;
            FormValidationRequestLiveData.SetValue(new FormValidationRequestLiveData(triggerValidation: true));
            if (AreAllFieldsValid)
            {
                await call();
            }
        }

        protected void PostResponse<T>(ApiResponse<T> result) =>
            ApiResponseLiveData.PostValue(new ApiResponseLiveData(result.IsSuccess, result.ErrorMessage, result.ErrorCode));
    }
}
