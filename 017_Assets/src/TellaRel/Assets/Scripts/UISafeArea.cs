using UnityEngine;

public class UISafeArea : MonoBehaviour
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public bool emulateSafeArea;
    public Rect emulatedSafeArea;
    public Vector2Int emulatedResolution;

    void OnEnable()
    {
        UpdateSafeArea();
    }
#if UNITY_EDITOR
    void Update()
    {
        UpdateSafeArea();
    }
#endif
    void UpdateSafeArea()
    {
        Rect safeArea = Screen.safeArea;
        Vector2Int currentResolution = new Vector2Int(Screen.width, Screen.height);

        Debug.Log("safeArea: " + safeArea);
        Debug.Log("currentResolution: " + currentResolution);
        RectTransform rectTransform = (RectTransform)this.transform;
        Vector2 normalizedPosition = safeArea.position / currentResolution;
        Vector2 canvasResolution = ((RectTransform)rectTransform.root).sizeDelta;
        Vector2 safeAreaOffset = Vector2Int.FloorToInt(normalizedPosition * canvasResolution);

        Vector2 normalizedSize = safeArea.size / currentResolution;
        Vector2 safeAreaSize = Vector2Int.FloorToInt(canvasResolution * normalizedSize);

        safeAreaSize.x = Mathf.Min(safeAreaSize.x, canvasResolution.x - Left - Right);
        safeAreaSize.y = Mathf.Min(safeAreaSize.y, canvasResolution.y - Top - Bottom);

        Debug.Log("canvasResolution: " + canvasResolution);
        Debug.Log("safeAreaOffset: " + safeAreaOffset);
    }
}
