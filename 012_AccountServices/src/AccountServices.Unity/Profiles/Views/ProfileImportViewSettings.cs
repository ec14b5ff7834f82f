/*
 * Serializable pair of list item prefabs; ProfileImportView copies one into the list settings
 * according to the import mode.
 */
using Ralvania.Profiles;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Profiles.Views
{
    [System.Serializable]
    public class ProfileImportViewSettings
    {
        public ProfileListItemView importSingleItemPrefab;
        public ProfileListItemView importMultipleItemPrefab;
    }
}
