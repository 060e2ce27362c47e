/*
 * Rule that fails for null, empty or whitespace-only strings and passes when the value has any
 * non-whitespace character.
 */
namespace SelveTor.Droid.General.Validators
{
    public class StringNotEmptyValidator : Validator<string>
    {
        public StringNotEmptyValidator(string validationMessage = null)
        {
            ValidationMessage = validationMessage;
        }

        public override bool IsValid(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
