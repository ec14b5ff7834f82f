/*
 * Saves and loads one object at a path it reports.
 */
namespace VALROVIA.Persistence
{
    public interface IObjectFileStorer
    {
        string GetPath(bool createDirectory = false);

        T LoadObject<T>();

        void SaveObject(object value);
    }
}
