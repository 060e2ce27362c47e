using System.Threading.Tasks;
using AndroidX.Lifecycle;
using Autofac;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// The registration: the new password's rules (Content), the account built step by step
    /// (Details, kept by the app's container) and its creation, which navigates Forward on
    /// success or posts an ApiResponseLiveData on failure.
    /// </summary>
    public class RegistrationViewModel : MyAccountBaseViewModel, IPasswordValidationViewModelContent
    {
        private readonly MutableLiveData NavigationEventLiveData = new MutableLiveData();

        public PasswordValidationContent Content { get; } = new PasswordValidationContent();

        public IRegistrationDetails Details { get; } = App.Container.Resolve<IRegistrationDetails>();

        public LiveData GetNavigationEvent() => NavigationEventLiveData;

        public async Task CreateAccountAsync()
        {
            Details.NewUser.Password = Details.Password;
            var result = await myAccountService.CreateUserAsync(Details.NewUser);
            if (result.IsSuccess)
            {
                NavigationEventLiveData.PostValue(new NavigationEventLiveData(NavigationEvent.Forward));
            }
            else
            {
                PostResponse(result);
            }
        }
    }
}
