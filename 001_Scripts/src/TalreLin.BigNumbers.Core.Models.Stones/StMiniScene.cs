/*
 * Plain data holder for one section of the scene: its x range, rock generators, tool blocker and
 * root object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class StMiniScene
    {
        public float m_XMin;
        public float m_XMax;
        public List<StGeneratorRock> m_LGenerator = new List<StGeneratorRock>();
        public StToolBlocker m_ToolBlocker;
        public GameObject m_GO;
    }
}
