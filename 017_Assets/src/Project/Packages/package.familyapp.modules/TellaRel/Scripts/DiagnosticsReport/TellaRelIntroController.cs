/*
 * Empty MonoBehaviour: it adds a component type but no behaviour.
 */
using UnityEngine;

namespace TellaRel
{
    public class TellaRelIntroController : MonoBehaviour
    {

    }
}
