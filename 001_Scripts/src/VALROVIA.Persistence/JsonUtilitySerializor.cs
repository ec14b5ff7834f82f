using System;

namespace VALROVIA.Persistence
{
    public class JsonUtilitySerializor : ISerializor<string>
    {
        public string Serialize(object value)
        {
            throw new NotImplementedException();
        }

        public TObject Deserialize<TObject>(string data)
        {
            throw new NotImplementedException();
        }
    }
}
