/*
 * Json.NET with default settings; converters attached by attribute, like the persistence model's,
 * still apply.
 */
using Newtonsoft.Json;

namespace VALROVIA.Persistence
{
    public class JsonSerializor : ISerializor<string>
    {
        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public TObject Deserialize<TObject>(string data)
        {
            return JsonConvert.DeserializeObject<TObject>(data);
        }
    }
}
