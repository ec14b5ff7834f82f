/*
 * Builds the plain-text legal notice for the third-party components that apply to a platform. It
 * writes the header, a bulleted list of their names, and then each component's name and full
 * license text after a separator line.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.AccountServices.Legal
{
    
    [System.Serializable]
    public class LegalInformation : ScriptableObject
    {
        [FormerlySerializedAs("ThirdPartyComponents")]
        public ThirdPartyComponent[] thirdPartyComponents;

        /// <summary>
        /// Uses the platform the app is running on.
        /// </summary>
        public string GetLegalInfoContent(string header)
        {
            return GetLegalInfoContent(header, Application.platform);
        }
        
        
             
        public string GetLegalInfoContent(string header, RuntimePlatform platform)
        {
            StringBuilder stringBuilder = new StringBuilder();
            
            stringBuilder.Append(header);

            // Names come from each asset's object name. Example: with component A (no platforms
            // listed) and component B (Android only), running on iOS lists only A, both as a
            // bullet and in the license section.
            foreach (var item in thirdPartyComponents.Where(c => c.Targets(platform)))
            {
                stringBuilder.Append("\n* ").Append(item.name);
            }

            stringBuilder.Append("\n\n\n");
            
            foreach (var component in thirdPartyComponents.Where(c => c.Targets(platform)))
            {
                stringBuilder.Append("\n-------------------------\n");
                
                stringBuilder.Append(component.name).Append("\n\n");

                stringBuilder.Append(component.licenseText.text);
            }

            return stringBuilder.ToString();
        }
    }
}
