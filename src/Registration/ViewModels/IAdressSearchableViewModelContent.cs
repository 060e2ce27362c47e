/*
 * Exposes a read-only property that holds SearcheableAddress content.
 */
namespace SelveTor.Droid.Registration.ViewModels
{
    public interface IAdressSearchableViewModelContent
    {
        SearcheableAddress Content { get; }
    }
}
