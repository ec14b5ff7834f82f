/*
 * Configuration data for a rod; the constructor defaults to the "Rod" prefab at the origin with
 * value 1, no power of ten and full opacity. RodSprite both applies it and produces one from
 * GetConfig.
 */
using TalreLin.BigNumbers.Utilities.Configurable;
using UnityEngine;

namespace TalreLin.BigNumbers.Menus.Common
{
    public class RodConfig : IConfig
    {
        public          string  PrefabName   { get; set; }
        public          string  RootObject   { get; set; }
        public          Vector3 Position     { get; set; }
        public          int     Value        { get; set; }
        public          int     TenPow       { get; set; }

        public RodConfig()
        {
            Position = Vector3.zero;
            RootObject = "";
            PrefabName = "Rod";
            Value      = 1;
            TenPow     = 0;
            Alpha      = 1.0f;
        }

        public float Alpha { get; set; }
        public bool  SquareHead { get; set; }
    }
}
