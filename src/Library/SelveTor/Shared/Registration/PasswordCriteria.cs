/*
 * Defines bit flags for password rules; their powers of two let criteria combine, so
 * MinChars|NoSpaces is 17.
 */
using System;

namespace Library.SelveTor.Shared.Registration
{
	[Flags]
	public enum PasswordCriteria
	{
		None = 0,
		MinChars = 1,
		MinOneLetter = 2,
		MinOneNumber = 4,
		MinOneSpecialChar = 8,
		NoSpaces = 16
	}
}
