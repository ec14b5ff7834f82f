/*
 * Turns objects into data of type T and back.
 */
namespace VALROVIA.Persistence
{
    public interface ISerializor<T>
    {
        T Serialize(object value);

        TObject Deserialize<TObject>(T data);
    }
}
