using System;

namespace Library.SelveTor.Shared.Encryption.Anon
{
    /// <summary>
    /// A guest token and when it stops being valid.
    /// </summary>
    public class AnonToken
    {
        public string Value { get; set; }

        public DateTime ExpirationTime { get; set; }
    }
}
