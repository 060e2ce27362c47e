/*
 * Rule that passes for strings no longer than the limit, inclusive: with a limit of 10, length 10
 * passes and 11 fails.
 */
namespace SelveTor.Droid.General.Validators
{
    public class StringMaxLenghtValidator : Validator<string>
    {
        private int maxLenght;

        public StringMaxLenghtValidator(int maxLenght, string validationMessage = null)
        {
            this.maxLenght = maxLenght;
            ValidationMessage = validationMessage;
        }
        public override bool IsValid(string value)
        {
            return value.Length <= maxLenght;
        }
    }
}
