/*
 * Rule that passes when the pattern matches anywhere in the value; unless it is anchored with ^
 * and $, the pattern \d accepts ab1.
 */
using System.Text.RegularExpressions;

namespace SelveTor.Droid.General.Validators
{
    public class RegexMatchValidator : Validator<string>
    {
        private string regexPattern;

        public RegexMatchValidator(string regexPattern, string validationMessage = null)
        {
            this.regexPattern = regexPattern;
            ValidationMessage = validationMessage;
        }

        public override bool IsValid(string value)
        {
            return Regex.Match(value, regexPattern).Success;
        }
    }
}
