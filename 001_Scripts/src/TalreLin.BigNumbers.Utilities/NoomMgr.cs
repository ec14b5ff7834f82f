using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    // The colours of the Nooms, the number characters 1 to 10
    public static class NoomMgr
    {
        private static readonly Color[] m_NoomColors =
        {
            new Color(0.93f, 0.20f, 0.20f), // 1 red
            new Color(1.00f, 0.55f, 0.10f), // 2 orange
            new Color(1.00f, 0.85f, 0.10f), // 3 yellow
            new Color(0.35f, 0.75f, 0.20f), // 4 green
            new Color(0.20f, 0.75f, 0.95f), // 5 light blue
            new Color(0.20f, 0.35f, 0.85f), // 6 blue
            new Color(0.60f, 0.30f, 0.85f), // 7 purple
            new Color(0.95f, 0.40f, 0.70f), // 8 pink
            new Color(0.55f, 0.55f, 0.55f), // 9 grey
            new Color(1.00f, 1.00f, 1.00f)  // 10 white
        };

        public static Color GetNoomColor(int _num)
        {
            return m_NoomColors[(Mathf.Max(_num, 1) - 1) % m_NoomColors.Length];
        }
    }
}
