/*
 * Declares a pair of methods that navigate to support and close it again.
 */
namespace SelveTor.Droid.Registration.Views
{
    public interface IRegResultFragmentsNavigation
    {
        void NavigateToSupport();
        void CloseSupport();
    }
}
