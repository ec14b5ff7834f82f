/*
 * The string key-value contract shared by the PlayerPrefs and file storages.
 */
namespace VALROVIA.Persistence
{
    public interface IDataStorage
    {
        bool HasKey(string key);

        string GetString(string key, string defaultValue = "");

        void SetString(string key, string value);

        void DeleteKey(string key);

        void DeleteAll();
    }
}
