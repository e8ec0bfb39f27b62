// Stand-in for the Facebook SDK's ToJson extension (sign-in stand-in): writes a result dictionary as JSON text.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public static class JsonExtensions
    {
        public static string ToJson(this IDictionary<string, object> dictionary)
        {
            return JsonSerializer.Serialize(dictionary);
        }
    }
}
