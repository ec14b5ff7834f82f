using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

namespace TalreLin.BigNumbers.Core.Parallax
{
    public class ScParallaxEdit : MonoBehaviour
    {
    }

}
