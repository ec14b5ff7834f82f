using UnityEngine;

namespace TalreLin.BigNumbers.App
{
    // The build's environment: its product id is the player settings' identifier ("...dev" for a development build)
    public class BuildEnv
    {
        public static readonly BuildEnv instance = new BuildEnv();

        public string GetBuildProductId()
        {
            return Application.identifier;
        }
    }
}
