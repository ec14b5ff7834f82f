/*
 * Creates a new Positiv item of a model at its counter's position, parented to a destination
 * object, and flies it to that object's position. The flight uses eased x, y and z over a
 * randomized duration. The item is destroyed when it arrives or when the action is aborted. The
 * counter bounces for the first half of the flight. For non-coin models, static timestamps shared
 * by all instances limit the move sound to one every 0.2 s. The coin sound plays on every start,
 * and the enter sound in EndAction plays at most once every 0.1 s.
 */
using UnityEngine;
using TalreLin.BigNumbers.Core.Models;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Actions;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class ActionComeFromCounter : ActionBase
    {
        
		private float m_Duration = 1.0f;

        private ModelBase m_Model;

        private BkCounter m_Counter;

        private GameObject m_GODestination;

        private ItemBase m_Item;

        private float m_StartTime;

        ActionInterpolate m_ActionX;
        ActionInterpolate m_ActionY;
        ActionInterpolate m_ActionZ;

        public static float m_SoundToBubble = 0.0f;
        public static float m_SoundToBubbleEnter = 0.0f;

        public ActionComeFromCounter( GameObject _GODestination, Models.Model _ModelName )
        {
            // The model and the counter are looked up from the same model name.
            m_Model = Models.ModelBank.GetModel(_ModelName);
            m_Counter = BkCounterMgr.Inst.GetCounter(_ModelName);
            m_GODestination = _GODestination;
        }

        public override void StartAction() 
        {
            if(m_Counter.m_Model.m_ModelName != Model.Coin)
            {
                if (Time.time - m_SoundToBubble >= 0.2f)
                {
                    SoundMgr.PlaySoundOnCam("Sound/MoveToCounter1", 0.3f, false, 0);
                    m_SoundToBubble = Time.time;
                }
            }
            else
            {
                SoundMgr.PlaySoundOnCam("Sound/CoinToCounter", 0.8f, false, 0);
            }


            Vector3 from = m_Counter.transform.position;

            Vector3 to = m_GODestination.transform.position;

            // The item is created under the destination object, at the counter's position, in
            // column 0.
            m_Item = m_Model.CreateItem(m_GODestination, from, 0, ItemBase.ModelType.Positiv);

            m_StartTime = Time.time;


            // Scales the stored duration in place, so the first flight lasts between 0.5 and 1 s.
            // A repeated StartAction would scale the already-scaled value again.
            m_Duration *= Random.Range(0.5f, 1.0f);
            m_ActionX = new ActionInterpolate(Equations.BackEaseIn, from.x, to.x, m_Duration);
            m_ActionY = new ActionInterpolate(Equations.QuadEaseOut, from.y, to.y, m_Duration);
            m_ActionZ = new ActionInterpolate(Equations.QuadEaseOut, from.z, to.z, m_Duration);

            m_ActionX.StartAction();
            m_ActionY.StartAction();
            m_ActionZ.StartAction();

            // The counter bounces for half the flight, while the item is still close to it.
            m_Counter.StartBouncing(m_Duration * 0.5f);
        }

        public override bool Update_LL() 
        {
            if( m_Item == null)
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

            // On arrival the flying item is destroyed and the action ends.
            if( Time.time >= m_StartTime + m_Duration)
            {
                GameObject.Destroy(m_Item.gameObject);
                m_Item = null;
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

       /// <summary>
       /// Puts the counter's scale back to one and plays the enter sound, throttled to once every
       /// 0.1 s across instances.
       /// </summary>
       public override void EndAction()
        {
            m_Counter.transform.localScale = Vector3.one;
            if (Time.time - m_SoundToBubbleEnter >= 0.1f)
            {
                SoundMgr.PlaySoundOnCam("Sound/MoveToBubbleEnter", 0.2f, false, 0);
                m_SoundToBubbleEnter = Time.time;
            }
        }
    }
}
