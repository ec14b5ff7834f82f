/*
 * Holds level settings as public fields with default values. The constructor overwrites the static
 * Inst, so Inst always refers to the latest instance.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkPrefMgr
    {
        public static BkPrefMgr Inst;

        public enum MaxInHand
        {
            Max10,
            NoLimit,
        }
        public MaxInHand m_MaxInHand;

        public int m_NbColumn = 3;
        public int m_NbLine = 3;
        public int m_FirstLine = 1;
        public int m_SecondLine = 11;

        public bool m_HasTransformers = true;

        public enum AttractionSpeed
        {
            Slow,
            Fast,
            Immediate,
        }

        public AttractionSpeed m_AttractionSpeed = AttractionSpeed.Fast;

        public BkPrefMgr()
        {
            Inst = this;
        }
    }
}
