/*
 * Makes a set of rock generators crack on their own until every one of them has exploded.
 * StartAction gives each generator its own first strike time, 0.1 to 0.3 seconds ahead. Update_LL
 * then strikes each rock that is still open once its time has passed, and reschedules it. The
 * action runs until all rocks reach the Closed state.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class ActionRockExplose : ActionBase
    {
        List<StGeneratorRock> m_LGenerator;
        /// <summary>
        /// Next strike time for each generator, at the same index as m_LGenerator. It is filled by
        /// StartAction, so Update_LL must not run before StartAction.
        /// </summary>
        List<float> m_LTimeState = new List<float>();

        float TMin = 0.1f;
        float TMax = 0.3f;

        public ActionRockExplose(List<StGeneratorRock> _LGenerator)
        {
            m_LGenerator = _LGenerator;
        }

        public override void StartAction()
        {
            base.StartAction();
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                m_LTimeState.Add(Time.time + UnityEngine.Random.Range(TMin, TMax));
            }
        }

        public override bool Update_LL()
        {
            bool allIsFinished = true;
            for (int i = 0; i < m_LGenerator.Count; i++)
            {
                if (m_LGenerator[i].m_Logic.m_State != GeneratorBase.State.Closed)
                {
                    allIsFinished = false;
                    if (Time.time > m_LTimeState[i])
                    {
                        // The rock itself decides when enough strokes have landed and then
                        // switches itself to Closed.
                        m_LGenerator[i].AddOneStroke(Vector3.zero);
                        m_LTimeState[i] = Time.time + UnityEngine.Random.Range(TMin, TMax);
                    }
                }
            }
            return !allIsFinished;
        }
    }
}
