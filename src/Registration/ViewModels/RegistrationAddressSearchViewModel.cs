namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// The address search of the registration, kept by the registration screen.
    /// </summary>
    public class RegistrationAddressSearchViewModel : AndroidX.Lifecycle.ViewModel, IAdressSearchableViewModelContent
    {
        public SearcheableAddress Content { get; } = new SearcheableAddress();
    }
}
