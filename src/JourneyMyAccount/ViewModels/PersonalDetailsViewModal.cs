/*
 * Saves the user's title and names after the screen's form passes validation. It then gives the
 * screen the details the server returned, and in every case posts the call's outcome.
 */
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.MyAccount;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    public class PersonalDetailsViewModal : MyAccountBaseViewModel
    {
        public PersonalDetailsRequestModel reqModel = new PersonalDetailsRequestModel();

        public Task TrySavingPersonalDetailsAsync() => ValidateThenAsync(SavePersonalDetailsAsync);

        /// <summary>
        /// Saves the title and names; the saved details come back as MyAccountDetails.
        /// </summary>
        public async Task SavePersonalDetailsAsync()
        {
            var result = await myAccountService.SavePersonalDetailsAsync(reqModel);
            if (result.IsSuccess && result.ResponseBody != null)
            {
                var body = result.ResponseBody;
                // A null field falls back: the email and both numbers take the shared Instance's
                // values, and the title and names become empty. A success with no body posts no
                // details.
                MyAccountCurrentDetailsLiveData.PostValue(new MyAccountDetails
                {
                    Email = body.Email ?? MyAccountDetails.Instance.Email,
                    Title = body.Title ?? string.Empty,
                    FirstName = body.FirstName ?? string.Empty,
                    LastName = body.LastName ?? string.Empty,
                    MobileNumber = body.MobileNumber ?? MyAccountDetails.Instance.MobileNumber,
                    HomeNumber = body.HomeNumber ?? MyAccountDetails.Instance.HomeNumber
                });
            }
            PostResponse(result);
        }
    }
}
