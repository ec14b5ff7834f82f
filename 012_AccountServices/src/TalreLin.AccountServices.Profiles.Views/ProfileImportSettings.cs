using System;
using TalreLin.AccountServices.Profiles.Controller;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// How profiles are imported: one at a time or several, and the page of the backend's site that manages them.
    /// </summary>
    [Serializable]
    public class ProfileImportSettings
    {
        public ProfileImportMode importMode;
        public string importPath;
    }
}
