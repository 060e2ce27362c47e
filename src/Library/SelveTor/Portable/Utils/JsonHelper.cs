using System.Text.Json;
using System.Text.Json.Serialization;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// JSON of the API: names match without regard to case, enums travel by name or number and
    /// numbers may come quoted.
    /// </summary>
    public static class JsonHelper
    {
        public static readonly JsonSerializerOptions Options = new()
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            Converters = { new JsonStringEnumConverter() }
        };

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), Options);
        }

        /// <summary>
        /// Empty text gives the type's default.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, Options);
        }
    }
}
