/*
 * Candy item that is thrown, falls and bounces on a horizontal ground line by hand-adjusting its
 * Rigidbody velocity. It can be collected only while falling, and a tap sends it to the basket
 * whenever it is not already there.
 */
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.UI;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Candies
{
    public class CandyItem : ItemBase
    {
        public TimeSpan m_StateLength = new TimeSpan(0);


        /// <summary>
        /// Fraction of the downward speed returned as upward speed. For example, a fall at -10
        /// bounces back at 1.2.
        /// </summary>
        public float coefBounce = 0.12f;
        public float YGround = -4;


        public enum State 
        {
            Falling, GoToPacker, GoToBasket, None
        }
        public State m_State;
        public State m_StateOld;

        public override Model GetModelName()
        {
            return Model.Candy;
        }

        void Update()
        {
            // Only a falling candy outside the basket bounces. Once it is sent to the basket, this
            // logic stops.
            if (m_IsInBasket == false && m_State == State.Falling)
            {
                Vector3 pos = transform.position;
                if (pos.y < YGround)
                {
                    // The Rigidbody is fetched lazily. If it is missing, the problem is reported
                    // once and the bounce is skipped on this and later frames.
                    if (m_Rigidbody == null)
                    {
                        m_Rigidbody = this.GetComponent<Rigidbody>();
                        if (m_Rigidbody == null)
                        {
                            BugFix.ReportOnce("CandyItemUpdate_NullException", "Rigid body is null");
                        }
                    }

                    if (m_Rigidbody)
                    {
                        Vector3 vel = m_Rigidbody.velocity;
                        // Only downward motion is reflected, so a candy already rising below the
                        // line is not bounced again. It is also snapped back onto YGround.
                        if (vel.y < 0)
                        {
                            vel.y = -vel.y * coefBounce;
                            // Example: with vx = 5, the new x speed is random between -0.6 and
                            // 1.2.
                            vel.x = UnityEngine.Random.Range(-vel.x * coefBounce, 2 * vel.x * coefBounce);
                            vel.z = 0;
                            if (vel.magnitude > 1)
                            {
                                // The sound plays only above speed 1, at a volume of 0.1 times the
                                // speed.
                                Sound.SoundMgr.PlaySoundOnCam("Sound/StoneBounce", 0.1f * vel.magnitude, false);
                            }
                            m_Rigidbody.velocity = vel;

                            Vector3 newPos = pos;
                            newPos.y = YGround;
                            transform.position = newPos;
                        }
                    }
                }
            }
        }


        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (m_IsInBasket == false)
            {
                SendToBasket();
            }
        }
        public override void SendToBasket()
        {
            m_State = State.GoToBasket;
            base.SendToBasket();
        }

        public override bool CanBeCollected()
        {
            return (m_State == State.Falling);
        }

        /// <summary>
        /// Sets the ground height before the throw, so the bounce uses it from the first frame.
        /// </summary>
        public void ThrowIt(Vector2 VMin, Vector2 VMax, float yGround)
        {
            YGround = yGround;
            ThrowIt(VMin, VMax);  
        }
        public override void ThrowIt(Vector2 VMin, Vector2 VMax)
        {
            m_State = State.Falling;
            base.ThrowIt(VMin, VMax);
        }
    }
}
