using Library.SelveTor.Portable.Models.MyAccount;

namespace Library.SelveTor.Portable.Models.WebService.Registration
{
    /// <summary>
    /// A new account as the registration screens build it, step by step.
    /// </summary>
    public class NewUserRequestBody
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }
        public UserAddressModel Address { get; set; }
        public MarketingPreferences MarketingPreferences { get; set; }
        public TermsAndConditions TermsAndConditions { get; set; }
    }

    /// <summary>
    /// The channels the user agreed to hear from us on.
    /// </summary>
    public class MarketingPreferences
    {
        public bool Email { get; set; }
        public bool Sms { get; set; }
        public bool Post { get; set; }
    }

    public class TermsAndConditions
    {
        public bool Accepted { get; set; }
    }
}
