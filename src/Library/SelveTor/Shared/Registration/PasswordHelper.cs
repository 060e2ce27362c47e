/*
 * Tests a password against five rules and returns the rules it meets as combined PasswordCriteria
 * flags, one bit per rule. The other two methods read that value: one tests chosen bits and the
 * other requires all five.
 */
using System.Text.RegularExpressions;

namespace Library.SelveTor.Shared.Registration
{
    public class PasswordHelper
	{
		public PasswordCriteria ValidatePassword(string password)
		{
			// "." does not match a newline, so a password containing one fails the length rule.
			string minChars = @"^.{8,}$";
			string minOneLetter = @"[a-zA-Z]";
			string minOneNumber = @"[0-9]";
			string minOneSpecialChar = @"[!""#£$%&'()*+,-.\/:;<=>?@[\]^_`{|}~\\]";
			// An empty password or one with a space or newline fails this rule. Tabs still pass.
			string noSpaces = @"^[^\n ]{1,}$";

			PasswordCriteria validationResult = PasswordCriteria.None;

			if (Regex.Match(password, minChars).Success)
			{
				validationResult |= PasswordCriteria.MinChars;
			}

			if (Regex.Match(password, minOneLetter).Success)
			{
				validationResult |= PasswordCriteria.MinOneLetter;
			}

			if (Regex.Match(password, minOneNumber).Success)
			{
				validationResult |= PasswordCriteria.MinOneNumber;
			}

			if (Regex.Match(password, minOneSpecialChar).Success)
			{
				validationResult |= PasswordCriteria.MinOneSpecialChar;
			}

			if (Regex.Match(password, noSpaces).Success)
			{
				validationResult |= PasswordCriteria.NoSpaces;
			}

			return validationResult;
		}

		public bool HasMetValidationRule(PasswordCriteria validationResult, PasswordCriteria criteria)
		{
			// This is true if any bit of criteria is present, so passing several flags tests for
			// any of them, not all of them.
			return ((int)(validationResult & criteria)) > 0;
		}

		public bool HasMetAllRules(PasswordCriteria validationResult)
		{
			// Exact equality means only a value with all five rule bits set passes.
			return (validationResult == (PasswordCriteria.MinChars | 
			                             PasswordCriteria.MinOneLetter | 
										 PasswordCriteria.MinOneNumber |
										 PasswordCriteria.MinOneSpecialChar | 
										 PasswordCriteria.NoSpaces));
		}
	}
}
