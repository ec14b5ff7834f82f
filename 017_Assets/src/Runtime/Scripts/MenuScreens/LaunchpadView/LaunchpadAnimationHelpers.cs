/*
 * Small helpers that reorder a child among its siblings and change an image's horizontal scale
 * while keeping its vertical scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Launchpad
{
    public class LaunchpadAnimationHelpers : MonoBehaviour
    {
        [SerializeField] private Image assetImage = default;
        [SerializeField] private Transform assetParent = default;
        [SerializeField] private Transform assetChild = default;

        /// <summary>
        /// Moving the child to a higher sibling index makes Unity UI draw it above earlier
        /// siblings.
        /// </summary>
        public void ChangeSiblingIndex(int newIndex)
        {
            assetChild.SetSiblingIndex(newIndex);
        }

        public void SetImageScale(float xModifier)
        {
            // Only x changes: y keeps its current value and z is forced to 1, so passing -1
            // mirrors the image horizontally.
            assetImage.transform.localScale = new Vector3(xModifier, assetImage.transform.localScale.y, 1f);
        }
    }
}
