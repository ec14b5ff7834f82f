/*
 * Tells whether a Unity scene belongs to a fixed set of TellaRel menu scenes by comparing its
 * name.
 */
using System.Linq;
using UnityEngine;

namespace TellaRel
{
    public static class SceneExtensions
    {
        /// <summary>
        /// Rebuilt on each access; order does not matter because it is only searched.
        /// </summary>
        static System.Collections.Generic.IEnumerable<string> tellaRelScenes
        {
            get
            {
                yield return "TellaRelIntro";
                yield return "TellaRelGameMenu";
                yield return "TellaRelQuickGameMenu";
                yield return "TellaRelAppsHub";
                yield return "TellaRelPurchaseMenu";
                yield return "TellaRelLoginMenu";
                yield return "TellaRelTestConfiguration";
                yield return "TellaRelTestConfiguration";
                yield return "RalvaniaStudentPassMenu";
            }
        }
        
        public static bool IsTellaRelScene(this UnityEngine.SceneManagement.Scene scene)
        {
            // Exact, case-sensitive name match, so a scene whose name differs only in casing
            // returns false.
            return tellaRelScenes.Contains(scene.name);
        }
    }
}
