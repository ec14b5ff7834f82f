/*
 * Decides when the next apple tree may appear, based on how many diamonds the current
 * constellation holds and how many of them are achieved. Start collects every AppleTree under this
 * object, including inactive ones, into the inherited generator list. GetCurrentGeneratorToOpen
 * finds the first tree that is still closed, and TestGeneratorApparition turns that index and the
 * diamond counts into a yes or no. Any case the rules here don't cover goes to the base rule.
 */
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;
//using StateMachine = TalreLin.BigNumbers.Core.Utility.SM.StateMachine;
using UnityEngine;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Models.Diamonds;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class AppleGeneratorManager : GeneratorManager
    {
        public static float m_AppleGrowingDelayAccelerator = 1f;

        void Start()
        {
            GeneratorBase[] generatorArray;
            // The AppleTree array is assigned to a GeneratorBase array through array covariance,
            // so AddRange can take it as the base type.
            generatorArray = transform.GetComponentsInChildren<AppleTree>(true);
            m_LGenerator.AddRange(generatorArray);
        }

        /// <summary>
        /// Returns the index of the first closed generator in list order. It also returns 0 when no
        /// generator is closed.
        /// </summary>
        int GetCurrentGeneratorToOpen()
        {
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                if (m_LGenerator[i].m_Logic.m_State == GeneratorBase.State.Closed)
                {
                    return i;
                }
            }
            return 0;
        }

        public override bool TestGeneratorApparition()
        {
            int nbDiamonds = ScTreasure.Inst.GetStage<DiamondStage>().GetConstellation().Diamonds.Count;
            int achievedDiamonds = ScTreasure.Inst.GetStage<DiamondStage>().GetConstellation().Achieved;

            int indexGeneratorToOpen = GetCurrentGeneratorToOpen();

            // first constellation
            if (nbDiamonds <= 6)
            {
                // Every constellation of six or fewer diamonds reaches these checks for trees 1 to
                // 4, so these returns take priority over the checks below. For example, with 6
                // diamonds and tree 2 next, at least 3 diamonds must be achieved.
                if (indexGeneratorToOpen == 1)
                {
                    return achievedDiamonds >= 2;
                }
                if (indexGeneratorToOpen == 2)
                {
                    return achievedDiamonds >= 3;
                }
                if (indexGeneratorToOpen == 3 || indexGeneratorToOpen == 4)
                {
                    return achievedDiamonds >= 4;
                }
            }
            // second constellation
            if (nbDiamonds <= 5 && indexGeneratorToOpen == 5)
            {

                return true;
            }
            if (nbDiamonds <= 4 && indexGeneratorToOpen == 7)
            {

                return true;
            }
            if (nbDiamonds <= 3 && indexGeneratorToOpen == 9)
            {

                return true;
            }
            if (nbDiamonds <= 2 && indexGeneratorToOpen == 11)
            {

                return true;
            }
            // any other case
            return base.TestGeneratorApparition();
        }
    }
}
