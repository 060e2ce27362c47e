using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.Base;
using SelveTor.Droid.Enums;
using SelveTor.Droid.Registration.Views;

namespace SelveTor.Droid.HelperUI
{
    /// <summary>
    /// Starts the registration once the user has agreed to the terms of use and privacy policy.
    /// </summary>
    public class RegisterTnCService : AnonTnCService
    {
        public RegisterTnCService(BaseActivity activity)
            : base(activity, () => TransitionHelper.StartActivity<RegistrationEmailAddressActivity>(activity, FooterViewType.None, TransitionAnimationType.None))
        {
        }
    }
}
