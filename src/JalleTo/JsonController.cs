/*
 * Implements IJsonConvert with Newtonsoft.Json, writing indented JSON and reading it back into a
 * requested type.
 */
using Newtonsoft.Json;

namespace JalleTo
{
    public class JsonController : IJsonConvert
    {
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }
    }
}
