/*
 * Holds references to an icon image, a header text and a body text for one element.
 */
using UnityEngine;
using UnityEngine.UI;

public class USPElement : MonoBehaviour
{
    public Image Icon;
    public Text Header;
    public Text Text;
}
