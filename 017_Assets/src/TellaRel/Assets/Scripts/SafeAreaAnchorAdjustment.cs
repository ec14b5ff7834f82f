using Crystal;
using TellaRel;
using UnityEngine;

public class SafeAreaAnchorAdjustment : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private SafeArea safeArea;

    [SerializeField]
    private Vector4 defaultPadding;

    private void UpdateSafeArea()
    {
        float safeAreaDeltaTop = (1 - rectTransform.anchorMax.y) * rectTransform.rect.height;
        rectTransform.SetTop(Mathf.Max(0, defaultPadding.y - safeAreaDeltaTop));

        float safeAreaDeltaBottom = rectTransform.anchorMin.y * rectTransform.rect.height;
        rectTransform.SetBottom(Mathf.Max(0, defaultPadding.w - safeAreaDeltaBottom));
    }

    private void OnEnable()
    {
        UpdateSafeArea();

#if UNITY_EDITOR
        UnityEditor.EditorApplication.update += UpdateSafeArea;
#else
        safeArea.onSafeAreaChanged += UpdateSafeArea;
#endif
    }

    private void OnDisable()
    {
#if UNITY_EDITOR
        UnityEditor.EditorApplication.update -= UpdateSafeArea;
#else
        safeArea.onSafeAreaChanged -= UpdateSafeArea;
#endif
    }
}
