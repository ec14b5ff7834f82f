/*
 * Update_LL keeps the action running until m_Duration seconds of Time.time have passed since
 * StartAction. A duration of 0 or less ends it on the first update.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Actions
{
    public class ActionWait : ActionBase
    {
        private readonly float m_Duration;
        private float m_StartTime;

        public ActionWait(float _duration)
        {
            m_Duration = _duration;
        }

        public override void StartAction()
        {
            base.StartAction();
            m_StartTime = Time.time;
        }

        public override bool Update_LL()
        {
            return Time.time - m_StartTime < m_Duration;
        }
    }
}
