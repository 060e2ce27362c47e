/*
 * Android lifecycle view model that creates one SearcheableAddress when constructed and exposes it
 * through the read-only Content property.
 */
using SelveTor.Droid.Registration.ViewModels;

namespace SelveTor.Droid.JourneyRegistration.ViewModels
{
    public class RedeliveryAddressSearchViewModel : AndroidX.Lifecycle.ViewModel,
        IAdressSearchableViewModelContent
    {
        public SearcheableAddress Content { get; }

        public RedeliveryAddressSearchViewModel()
        {
            Content = new SearcheableAddress();
        }
    }
}
