/*
 * Configuration data for a number piece, with SubValue starting empty and TenPower at zero;
 * RodSprite reads its Value, TenPower and Position. m_AllowMoveOnly is static, so one setting is
 * shared by every instance.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Utilities.Configurable;

namespace TalreLin.BigNumbers.Menus.Common
{
    public class NumConfig : IConfig
    {
        public NumConfig()
        {
            SubValue  = new List<int>();
            TenPower = 0;
        }

        public string        PrefabName { get; set; }
        public string        RootObject { get; set; }
        public UnityEngine.Vector3 Position   { get; set; }
        public int           Value    { get; set; }
        public int           TenPower { get; set; }
        public bool          Fold     { get; set; }
        public List<int>     SubValue { get; set; }
        public int           FullValue { get; set; }
        public static bool m_AllowMoveOnly = false;
    }
}
