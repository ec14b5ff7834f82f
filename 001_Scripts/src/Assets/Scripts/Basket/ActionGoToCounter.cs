/*
 * Flies an item to a counter over half of m_Duration, with eased x, y and z curves. On arrival it
 * destroys the item, makes the counter blink and bounce, and can add m_Count unknowns to it.
 * Because m_Item is then null, the action ends on the next update rather than at the full
 * duration. Static timestamps shared by all instances limit the move sound and the enter sound to
 * one every 0.2 s when many items start together. Abort destroys an item still in flight, and
 * Abort and EndAction reset the counter's scale.
 */
using UnityEngine;

using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Actions;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionGoToCounter : ActionBase
    {
        /// <summary>
        /// Time.time of the last move sound played by any instance.
        /// </summary>
        public static float m_SoundToCounter = 0.0f;
        public static float m_SoundToCounterEnter = 0.0f;

        /// <summary>
        /// Full length; the flight uses half of it, and the counter's bounce uses the rest.
        /// </summary>
        private float m_Duration = 1f;

        private BkCounter m_Counter;

        private ItemBase m_Item;

        private float m_StartTime;

        private float m_CounterMoveTime;

        private ActionInterpolate m_ActionX;

        private ActionInterpolate m_ActionY;

        private ActionInterpolate m_ActionZ;

        /// <summary>
        /// When true, arrival adds m_Count unknowns to the counter.
        /// </summary>
        private bool m_ApplyCount;
        
        private int m_Count;

        public ActionGoToCounter(ItemBase _Item, BkCounter _Counter, bool applyCount = false, int count = 1)
        {
            m_Counter = _Counter;
            m_Item = _Item;
            m_ApplyCount = applyCount;
            m_Count = count;
        }

        public override void StartAction()
        {

            // Throttle: a second item starting within 0.2 s of the last sound stays silent.
            if (Time.time - m_SoundToCounter >= 0.2f)
            {
                if (m_Counter.m_Model.m_ModelName != Model.Coin)
                {
                    SoundMgr.PlaySoundOnCam("Sound/MoveToCounter3", 0.3f, false, 0);
                }
                else
                {
                    SoundMgr.PlaySoundOnCam("Sound/CoinToCounter", 0.8f, false, 0);
                }
                m_SoundToCounter = Time.time;
            }

            Vector3 from = m_Item.transform.position;

            Vector3 to = m_Counter.transform.position;

            m_StartTime = Time.time;
            // Started at t = 10 with a duration of 1, the item reaches the counter at 10.5 and the
            // full duration runs out at 11.
            m_CounterMoveTime = m_StartTime + m_Duration * 0.5f;

            // x uses BackEaseIn while y and z use QuadEaseOut, so the path curves rather than
            // going straight.
            m_ActionX = new ActionInterpolate(Equations.BackEaseIn, from.x, to.x, m_Duration * 0.5f);
            m_ActionY = new ActionInterpolate(Equations.QuadEaseOut, from.y, to.y, m_Duration * 0.5f);
            m_ActionZ = new ActionInterpolate(Equations.QuadEaseOut, from.z, to.z, m_Duration * 0.5f);

            m_ActionX.StartAction();
            m_ActionY.StartAction();
            m_ActionZ.StartAction();
        }

        public override bool Update_LL()
        {
            // Becomes true after arrival, and also if the item was destroyed elsewhere, ending the
            // action.
            if (m_Item == null)
            {
                return false;
            }
 
            m_ActionX.Update();
            m_ActionY.Update();
            m_ActionZ.Update();

            Vector3 pos = m_Item.transform.position;
            pos.x = m_ActionX.GetValue();
            pos.y = m_ActionY.GetValue();
            pos.z = m_ActionZ.GetValue();

            m_Item.transform.position = pos;

            if (Time.time >= m_CounterMoveTime)
            {
                GameObject.Destroy(m_Item.gameObject);
                m_Item = null;
                m_Counter.StartBlinking(2f);
                // The bounce gets the time left: 1 - (10.5 - 10) = 0.5 s.
                m_Counter.StartBouncing(m_Duration - (m_CounterMoveTime - m_StartTime));
                if (m_ApplyCount == true)
                {
                    m_Counter.AddNbUnknown(m_Count, 0);
                }
            }

            if (Time.time >= m_StartTime + m_Duration)
            {
                return false;
            }

            return true;
        }

        public override void Abort()
        {
            if (m_Item != null)
            {
                GameObject.Destroy(m_Item.gameObject);
                m_Item = null;
            }
            EndAction();

            base.Abort();
        }

        public override void EndAction()
        {
            // Puts the counter's scale back to one, and plays the enter sound under its own 0.2 s
            // throttle.
            m_Counter.transform.localScale = Vector3.one;
            if (Time.time - m_SoundToCounterEnter >= 0.2f)
            {
                SoundMgr.PlaySoundOnCam("Sound/MoveToCounterEnter", 0.2f, false, 0);
                m_SoundToCounterEnter = Time.time;
            }
        }
    }
}
