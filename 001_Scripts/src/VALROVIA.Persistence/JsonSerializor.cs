using Newtonsoft.Json;

namespace VALROVIA.Persistence
{
    // Json.NET, with the type of each value held as an object, so that a data model reads back the classes it was given.
    public class JsonSerializor : ISerializor<string>
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        public TObject Deserialize<TObject>(string data)
        {
            return JsonConvert.DeserializeObject<TObject>(data, settings);
        }
    }
}
