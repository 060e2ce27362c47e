using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.MyAccount;

namespace Library.SelveTor.Portable.Network.Model.MyAccount.Response
{
    /// <summary>
    /// The account's name, email and phone numbers.
    /// </summary>
    public class UserDetailsResponseModel
    {
        public string Email { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public string HomeNumber { get; set; }
    }

    /// <summary>
    /// Type is "Success" when the password changed; otherwise Message says why not.
    /// </summary>
    public class ChangePasswordResponseModel
    {
        public string Type { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The saved address, with a new access token when the server issued one.
    /// </summary>
    public class UpdateUserAddressResponseModel
    {
        public AccessTokenResultModel accessToken { get; set; }
        public UserAddressModel Address { get; set; }
    }
}
