/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace TalreLin.AccountServices.Unium
{
    public class UniumUtility : MonoBehaviour
    {
    }
}
