/*
 * Exposes the account's address lookup as a task, returning the service's response unchanged;
 * myAccountService comes from the base view model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using SelveTor.Droid.JourneyMyAccount.ViewModels;

namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// Reads the addresses registered on the account.
    /// </summary>
    public class RegistrationAddressViewModel : MyAccountBaseViewModel
    {
        public Task<ApiResponse<List<UserAddressModel>>> ViewUserAddressAsync() => myAccountService.GetAddressesAsync();
    }
}
