/*
 * Caps a UI element at maxWidth and maxHeight, also in edit mode. If its LayoutElement ignores
 * layout, it resizes the rect to the smaller of the parent size and the maximum and zeroes the
 * LayoutGroup padding. Otherwise it leaves the size alone and pads the LayoutGroup equally on both
 * sides so that the content stays within the maximum. It reruns on enable and whenever the rect's
 * dimensions change.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIMaxSize : MonoBehaviour
{
    public float maxWidth = 100;
    public float maxHeight = 100;

    public bool useMaxWidth;
    public bool useMaxHeight;

    private RectTransform rectTransform;
    private LayoutGroup layoutGroup;
    private LayoutElement layoutElement;

    void OnEnable()
    {
        rectTransform = (RectTransform)this.transform;
        // A LayoutGroup must be on this object, because every enabled branch writes its padding
        // without a null check.
        layoutGroup = GetComponent<LayoutGroup>();
        layoutElement = GetComponent<LayoutElement>();
        OnRectTransformDimensionsChange();
    }
    
    private void OnRectTransformDimensionsChange()
    {
        // Trying to access the parent while OnRectTransformDimensionsChange is called from Awake
        // breaks horribly, so let's wait until OnEnable is called to start checking anything.
        if (!gameObject.activeInHierarchy)
            return;

        // The parent must be a RectTransform, and its size is used only in the ignoreLayout
        // branches.
        Rect parentRect = ((RectTransform)rectTransform.parent).rect;
        Vector2 parentSize = new Vector2(parentRect.width, parentRect.height);

        if (useMaxWidth)
        {
            if (layoutElement != null && layoutElement.ignoreLayout)
            {
                // sizeDelta is written as an absolute size, which equals the rect's size only when
                // the anchors don't stretch.
                rectTransform.sizeDelta = new Vector2(Mathf.Min(parentSize.x, maxWidth), rectTransform.rect.height);
                
                layoutGroup.padding.left = layoutGroup.padding.right = 0;
            }
            else
            {
                if (rectTransform.rect.width > maxWidth)
                {
                    float deltaWidth = rectTransform.rect.width - maxWidth;

                    // For example, a width of 500 with maxWidth 300 gives a delta of 200, so the
                    // left and right padding are 100 each; a delta of 201 rounds up to 101 each.
                    layoutGroup.padding.left = layoutGroup.padding.right = Mathf.CeilToInt(deltaWidth * 0.5f);
                }
                else
                {
                    layoutGroup.padding.left = layoutGroup.padding.right = 0;
                }
            }
        }
        
        // Height follows the same rules as width, independently of it.
        if (useMaxHeight)
        {
            if (layoutElement != null && layoutElement.ignoreLayout)
            {
                rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, Mathf.Min(parentSize.y, maxHeight));

                layoutGroup.padding.top = layoutGroup.padding.bottom = 0;
            }
            else if (rectTransform.rect.height > maxHeight)
            {
                float deltaHeight = rectTransform.rect.height - maxHeight;

                layoutGroup.padding.top = layoutGroup.padding.bottom = Mathf.CeilToInt(deltaHeight * 0.5f);
            }
            else
            {
                layoutGroup.padding.top = layoutGroup.padding.bottom = 0;
            }
        }
    }
}
