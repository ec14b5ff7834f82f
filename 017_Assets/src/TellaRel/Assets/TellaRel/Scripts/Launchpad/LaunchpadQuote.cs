/*
 * Shows an author and a quote, hiding the whole object when either string contains the
 * no-translation marker text; both texts are assigned either way.
 */
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace TellaRel.Launchpad
{
    public class LaunchpadQuote : MonoBehaviour
    {
        [SerializeField] private Text author;
        [SerializeField] private Text body;

        public void SetQuote(string authorName, string bodyText)
        {
            Debug.Log(LocalizationSettings.StringDatabase.NoTranslationFoundMessage);
            bool hasAuthor = !authorName.Contains("No translation found");
            bool hasBody = !bodyText.Contains("No translation found");
                
            gameObject.SetActive(hasAuthor && hasBody);
            
            author.text = authorName;
            body.text = bodyText;
        }
    }
}
