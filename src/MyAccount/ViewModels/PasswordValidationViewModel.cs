/*
 * Drives the change-password form: it asks the form to validate, sends the request only when every
 * field passes, and publishes the outcome as ApiResponseLiveData. reqModel is sent as it stands at
 * call time, and Content holds the screen's validation content.
 */
using Java.Interop;
using Java.Lang;
using Library.SelveTor.Portable.Models.MyAccount;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace SelveTor.Droid.MyAccount.ViewModels
{
    public class PasswordValidationViewModel: MyAccountBaseViewModel, IPasswordValidationViewModelContent
    {

        public ChangePasswordRequestModel reqModel;

        public PasswordValidationContent Content { get; }

        public PasswordValidationViewModel()
        {
            reqModel = new ChangePasswordRequestModel();
            Content = new PasswordValidationContent();
        }

        public async Task TryChangingPasswordAsync()
        {
            // SetValue delivers to active observers before it returns and must run on the main
            // thread, so any observer work it triggers has finished when AreAllFieldsValid is read
            // below.
            FormValidationRequestLiveData formValidationRequestLiveData = new FormValidationRequestLiveData(triggerValidation: true);
            FormValidationRequestLiveData.SetValue(formValidationRequestLiveData);

            if (AreAllFieldsValid)
            {
                await ChangePasswordAsync();
            }
        }

        public async Task ChangePasswordAsync()
        {
            // After the await, PostValue is used because it may be called from any thread and
            // queues delivery to the main thread.
            var result = await myAccountService.ChangePasswordAsync(reqModel);

            ApiResponseLiveData apiResponseLiveData;
            if (result.ResponseBody != null)
            {
                var responseBody = result.ResponseBody;
                // Success means Type equals "Success" ignoring case, so "SUCCESS" also counts. A
                // null, empty or different Type becomes a failure carrying the body's Message.
                if (!string.IsNullOrEmpty(responseBody.Type) && responseBody.Type.Equals("Success", StringComparison.OrdinalIgnoreCase))
                {
                    apiResponseLiveData = new ApiResponseLiveData(success: true);
                    ApiResponseLiveData.PostValue(apiResponseLiveData);
                }
                else
                {
                    apiResponseLiveData = new ApiResponseLiveData(success: false, errorMessage: responseBody.Message);
                    ApiResponseLiveData.PostValue(apiResponseLiveData);
                }
            }
            else
            {
                // With no body, the error message and code are taken from the result itself.
                apiResponseLiveData = new ApiResponseLiveData(success: false, errorMessage: result.ErrorMessage, errorCode: result.ErrorCode);
                ApiResponseLiveData.PostValue(apiResponseLiveData);
            }
        }
    }
}
