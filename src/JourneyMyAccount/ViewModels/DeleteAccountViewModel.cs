/*
 * Deletes the user's account: the screen's form is validated first, and the server's answer then
 * reaches the screen as ApiResponseLiveData.
 */
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.MyAccount;

namespace SelveTor.Droid.JourneyMyAccount.ViewModels
{
    public class DeleteAccountViewModel : MyAccountBaseViewModel
    {
        public DeleteAccountRequestModel reqModel = new DeleteAccountRequestModel();

        /// <summary>
        /// Nothing is sent unless the screen reports its form valid while handling the validation
        /// request.
        /// </summary>
        public Task TryDeletingAccountAsync() => ValidateThenAsync(DeleteAccountAsync);

        /// <summary>
        /// Deletes the account after the server checks the password.
        /// </summary>
        public async Task DeleteAccountAsync() => PostResponse(await myAccountService.DeleteAccountAsync(reqModel));
    }
}
