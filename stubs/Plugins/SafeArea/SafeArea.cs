// Stand-in for Crystal's SafeArea plug-in: as the plug-in does, the panel's anchors are set to the screen's safe area
// (checked every frame), and onSafeAreaChanged tells the listeners when they change.
using System;
using UnityEngine;

namespace Crystal
{
    public class SafeArea : MonoBehaviour
    {
        [SerializeField] bool ConformX = true;
        [SerializeField] bool ConformY = true;

        RectTransform Panel;
        Rect LastSafeArea = new Rect(0, 0, 0, 0);
        Vector2Int LastScreenSize = new Vector2Int(0, 0);

        public event Action onSafeAreaChanged;

        void Awake()
        {
            Panel = GetComponent<RectTransform>();
            Refresh();
        }

        void Update() => Refresh();

        void Refresh()
        {
            Rect safeArea = Screen.safeArea;
            if (safeArea != LastSafeArea || Screen.width != LastScreenSize.x || Screen.height != LastScreenSize.y) ApplySafeArea(safeArea);
        }

        void ApplySafeArea(Rect r)
        {
            LastSafeArea = r;
            LastScreenSize = new Vector2Int(Screen.width, Screen.height);
            if (!ConformX)
            {
                r.x = 0;
                r.width = Screen.width;
            }
            if (!ConformY)
            {
                r.y = 0;
                r.height = Screen.height;
            }
            if (Panel != null && Screen.width > 0 && Screen.height > 0)
            {
                Panel.anchorMin = new Vector2(r.x / Screen.width, r.y / Screen.height);
                Panel.anchorMax = new Vector2((r.x + r.width) / Screen.width, (r.y + r.height) / Screen.height);
            }
            onSafeAreaChanged?.Invoke();
        }
    }
}
