/*
 * Unity's JsonUtility, which writes serialized fields and runs ISerializationCallbackReceiver
 * hooks such as the model's entry list.
 */
using UnityEngine;

namespace VALROVIA.Persistence
{
    public class JsonUtilitySerializor : ISerializor<string>
    {
        public string Serialize(object value)
        {
            return JsonUtility.ToJson(value);
        }

        public TObject Deserialize<TObject>(string data)
        {
            return JsonUtility.FromJson<TObject>(data);
        }
    }
}
