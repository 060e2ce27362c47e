/*
 * Holds settable registration state, namely the new user body, the password and the token, plus a
 * ResetValues method.
 */
using Library.SelveTor.Portable.Models.WebService.Registration;

namespace SelveTor.Droid.Interface
{
    public interface IRegistrationDetails
    {
        NewUserRequestBody NewUser { get; set; }

        string Password { get; set; }

        string Token { get; set; }

        void ResetValues();
    }
}
