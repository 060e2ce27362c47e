using Library.SelveTor.Shared.Registration;

namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// The password rules the typed password meets.
    /// </summary>
    public class PasswordValidationResult : Java.Lang.Object
    {
        public PasswordCriteria Result { get; }

        public PasswordValidationResult(PasswordCriteria result)
        {
            Result = result;
        }
    }
}
