/*
 * Deactivates its GameObject each time it is enabled in a WebGL player, so the object does not
 * stay active there.
 */
using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    public class NotForWebGL : MonoBehaviour 
    {
        private void OnEnable()
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
