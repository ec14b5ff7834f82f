// Stand-in for TextMeshPro (part of the Unity engine stand-in): the files that import it use none of its members.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic { }
}
