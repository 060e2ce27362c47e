using System.Collections.Generic;

namespace Library.SelveTor.Shared.MyAccount
{
    public static class PersonalDetailsHelper
    {
        /// <summary>
        /// UK phone numbers: 10 or 11 digits starting 0, or +44 (or 0044) with the leading 0
        /// dropped; single spaces may separate groups, e.g. "07700 900123", "+44 1632 960111".
        /// </summary>
        public const string PhoneNumberPattern = @"^(?:0|\+44 ?|0044 ?)\d(?: ?\d){8,9}$";

        /// <summary>
        /// The titles the personal details screen offers, in the order of its dropdown.
        /// </summary>
        public static List<string> Titles() => new List<string> { "Mr", "Mrs", "Miss", "Ms", "Mx", "Dr" };
    }
}
