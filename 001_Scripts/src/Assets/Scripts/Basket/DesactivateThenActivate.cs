/*
 * Keeps an object at local z 100 for a set time, then restores its original z. The object stays
 * active the whole time. The push happens in the constructor, so it takes effect as soon as the
 * action is built, while the timer starts only at StartAction.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Utilities;
using Newtonsoft.Json.Serialization;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class DesactivateThenActivate : ActionBase
    {
        private GameObject m_GO;
        private string m_GOName__DEBUG;
        private float m_TimeLength;
        private float m_StartTime;
        private float m_z;

        public DesactivateThenActivate(GameObject GO, float _TimeLength)
        {
            m_GO = GO;
            // The name is kept so a report can still identify the object after it has been
            // destroyed.
            m_GOName__DEBUG = GO.name;
            // The original z is saved before the constructor overwrites it.
            this.m_z = m_GO.transform.localPosition.z;
            m_TimeLength = _TimeLength;
            Vector3 pos = m_GO.transform.localPosition;
            pos.z = 100f;
            m_GO.transform.localPosition = pos;
        }

        public override void StartAction()
        {
            base.StartAction();

            m_StartTime = Time.time;
        }

        public override bool Update_LL()
        {
            // If the object was destroyed, one report is sent under a fixed key and the action
            // ends.
            if (!m_GO)
            {
                BugFix.ReportOnce("DesactivateThenActivate_null_mGO",
                "m_GO " + m_GOName__DEBUG + " is null");
                return false;
            }
            Vector3 pos = m_GO.transform.localPosition;

            // Strictly greater: with a length of 0.35 started at t = 2, z is restored on the first
            // frame after 2.35.
            if (Time.time - m_StartTime > m_TimeLength)
            {
                pos.z = m_z;
                m_GO.transform.localPosition = pos;
                return false;
            }
            // z is set again every frame, so other code moving the object can't bring it back
            // early.
            pos.z = 100f;
            m_GO.transform.localPosition = pos;
            return true;
        }

    }
}
