using System.Text.Json.Serialization;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.Login
{
    /// <summary>
    /// A guest token and its lifetime in seconds. anonTokenType is set by the app to the kind of
    /// token that was asked for, so the screen can tell which refresh finished.
    /// </summary>
    public class AnonLoginResultModel
    {
        public string AccessToken { get; set; }
        public long ExpiresIn { get; set; }

        [JsonIgnore]
        public AnonTokenType anonTokenType { get; set; }
    }
}
