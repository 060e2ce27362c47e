using System.Collections.Generic;

namespace Library.SelveTor.Shared.Registration
{
    public static class AddressHelper
    {
        /// <summary>
        /// Countries an address may be in, by code, with the display name that is stored on the
        /// address. The first is the default.
        /// </summary>
        public static Dictionary<string, string> GetCountries() => new Dictionary<string, string>
        {
            { "GB", "United Kingdom" },
            { "GG", "Guernsey" },
            { "JE", "Jersey" },
            { "IM", "Isle of Man" }
        };
    }
}
