/*
 * Saves the user's mobile and home numbers after the screen has validated its form, and hands the
 * results to the screen as LiveData. TrySavingContactDetailsAsync runs SaveContactNumbersAsync
 * only when the base class's validation round trip finds the form valid, so the screen must fill
 * reqModel before calling it.
 */
using System.Threading.Tasks;
using AndroidX.Lifecycle;
using Library.SelveTor.Portable.Models.MyAccount;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    public class ContactNumbersViewModal : MyAccountBaseViewModel
    {
        private readonly MutableLiveData AccessTokenResultLiveData = new MutableLiveData();

        public ContactNumbersRequestModel reqModel = new ContactNumbersRequestModel();

        public LiveData GetAccessTokenResult() => AccessTokenResultLiveData;

        public Task TrySavingContactDetailsAsync() => ValidateThenAsync(SaveContactNumbersAsync);

        /// <summary>
        /// Saves both numbers. The server answers with a new access token for the changed account,
        /// passed on to the screen to store.
        /// </summary>
        public async Task SaveContactNumbersAsync()
        {
            var result = await myAccountService.SaveContactNumbersAsync(reqModel);
            if (result.IsSuccess)
            {
                if (!string.IsNullOrEmpty(result.ResponseBody?.AccessToken))
                {
                    AccessTokenResultLiveData.PostValue(new AccessTokenResultLiveData(result.ResponseBody));
                }
                // This call does not change the email, so it is copied from the shared Instance; a
                // null number is passed on as empty.
                MyAccountCurrentDetailsLiveData.PostValue(new MyAccountDetails
                {
                    Email = MyAccountDetails.Instance.Email,
                    MobileNumber = reqModel.MobileNumber?.Trim() ?? string.Empty,
                    HomeNumber = reqModel.HomeNumber?.Trim() ?? string.Empty
                });
            }
            // Posted on failure as well as success.
            PostResponse(result);
        }
    }
}
