/*
 * Loads the signed-in user's account details from the server and hands them to the screen through
 * the base view model's live data.
 */
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    public class ManageAccountViewModel : MyAccountBaseViewModel
    {
        /// <summary>
        /// Reads the account's details; they arrive as MyAccountDetails, a failure as an
        /// ApiResponseLiveData. Throws UnauthorisedException when the session has ended.
        /// </summary>
        public async Task GetUserDetails()
        {
            var result = await myAccountService.GetUserDetailsAsync();
            // A success without a body counts as a failure, so it is posted as a response instead.
            if (result.IsSuccess && result.ResponseBody != null)
            {
                var body = result.ResponseBody;
                // Missing fields become empty strings, so the screen never gets null text;
                // PostValue lets this run off the main thread.
                MyAccountCurrentDetailsLiveData.PostValue(new MyAccountDetails
                {
                    Email = body.Email ?? string.Empty,
                    Title = body.Title ?? string.Empty,
                    FirstName = body.FirstName ?? string.Empty,
                    LastName = body.LastName ?? string.Empty,
                    MobileNumber = body.MobileNumber ?? string.Empty,
                    HomeNumber = body.HomeNumber ?? string.Empty
                });
            }
            else
            {
                PostResponse(result);
            }
        }
    }
}
