/*
 * Exposes a read-only property that holds password validation content.
 */
namespace SelveTor.Droid.Registration.ViewModels
{
    public interface IPasswordValidationViewModelContent
    {
        PasswordValidationContent Content { get; }
    }
}
