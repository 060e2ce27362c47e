/*
 * Checks each typed password with PasswordHelper, keeps IsPasswordValid in step, and publishes the
 * met rules through LiveData that the screen observes; the screen can then test single rules with
 * HasMetValidationRule.
 */
using AndroidX.Lifecycle;
using Library.SelveTor.Shared.Registration;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;

namespace SelveTor.Droid.Registration.ViewModels
{
    /// <summary>
    /// Checks a new password against the password rules as it is typed and publishes which rules
    /// it meets.
    /// </summary>
    public class PasswordValidationContent
    {
        private readonly PasswordHelper passwordHelper = new PasswordHelper();
        private readonly MutableLiveData validationResult = new MutableLiveData();

        public bool IsPasswordValid { get; private set; }

        public LiveData GetValidationResult() => validationResult;

        public void PasswordChanged(string password)
        {
            // A null password is checked as an empty one.
            var result = passwordHelper.ValidatePassword(password ?? string.Empty);
            IsPasswordValid = passwordHelper.HasMetAllRules(result);
            // LiveData's SetValue must run on the main thread.
            validationResult.SetValue(new PasswordValidationResult(result));
        }

        public bool HasMetValidationRule(PasswordCriteria result, PasswordCriteria rule) => passwordHelper.HasMetValidationRule(result, rule);
    }
}
