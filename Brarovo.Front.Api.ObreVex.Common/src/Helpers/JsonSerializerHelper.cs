/*
 * Wraps Newtonsoft.Json with its default settings, unlike BraratroProductsResponse, which passes
 * Converter.Settings to the same calls.
 */
using Newtonsoft.Json;

namespace Brarovo.Front.Api.ObreVex.Common.Helpers
{
    public static class JsonSerializerHelper
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
