namespace VALROVIA.RalvaniaSharedLogin
{
    /// <summary>
    /// The keystore that the Ralvania apps on a device share: one JSON document listing the users logged in to any of them.
    /// </summary>
    public interface ISharedLoginStorage
    {
        string GetUsersListJson();

        void SetUsersListJson(string jsonString);
    }
}
