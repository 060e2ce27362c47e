/*
 * Holds the data gathered during registration: the new user request with its marketing and terms
 * objects, a password and a token. Construction and ResetValues both replace every value with
 * fresh empty ones.
 */
using Library.SelveTor.Portable.Models.WebService.Registration;

namespace SelveTor.Droid.Interface
{
    public class RegistrationDetails : IRegistrationDetails
    {
        public NewUserRequestBody NewUser { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }

        public RegistrationDetails()
        {
            Initialize();
        }

        private void Initialize()
        {
            NewUser = new NewUserRequestBody();
            NewUser.MarketingPreferences = new MarketingPreferences();
            NewUser.TermsAndConditions = new TermsAndConditions();

            Password = string.Empty;
            Token = string.Empty;
        }

        public void ResetValues()
        {
            Initialize();
        }
    }
}
