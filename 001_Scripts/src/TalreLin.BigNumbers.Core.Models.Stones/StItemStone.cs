/*
 * A stone item spawned by a rock. While falling and not in the basket, it does its own floor
 * bounce at y = -4. It damps the vertical speed, randomizes the horizontal speed, and plays a
 * bounce sound scaled by speed. Touching it sends it to the basket. It can be collected only while
 * it is in the Falling state, which ThrowIt sets.
 */
using UnityEngine;
using System;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class StItemStone : ItemBase
    {
        public enum State {Falling, GoToPacker, GoToBasket, None}
        public State m_State;
        public State m_StatePrec;
        public TimeSpan m_StateLength = new TimeSpan(0);

        float coefBounce = 0.12f;
        float YGround = -4;
        public override Model GetModelName()
        {
            return Model.Stone;
        }

        void Update()
        {
            if (!m_IsInBasket && (m_State == State.Falling))
            {
                Vector3 vPos = transform.position;
                if (vPos.y < YGround)
                {
                    Vector3 vSpeed = m_Rigidbody.velocity;
                    // Only a stone moving downward bounces, so a stone already rebounding below
                    // the floor is not flipped again.
                    if (vSpeed.y < 0)
                    {
                        vSpeed.y = -vSpeed.y * coefBounce;
                        // For example, velocity (2, -10) becomes y = 1.2 and x between -0.24 and
                        // 0.48. Its magnitude is about 1.2, so the sound plays at about 0.12.
                        vSpeed.x = UnityEngine.Random.Range(-vSpeed.x * coefBounce, 2 * vSpeed.x * coefBounce);
                        vSpeed.z = 0;
                        if (vSpeed.magnitude > 1)
                        {
                            SoundMgr.PlaySoundOnCam("Sound/StoneBounce", 0.1f * vSpeed.magnitude);
                        }
                        m_Rigidbody.velocity = vSpeed;
                        Vector3 vNewPos = vPos;
                        vNewPos.y = YGround;
                        transform.position = vNewPos;
                    }
                }
            }
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (!m_IsInBasket)
            {
                SendToBasket();
            }
        }

        public override void SendToBasket()
        {
            // Setting the state first makes CanBeCollected false and stops the bounce logic for a
            // stone on its way to the basket.
            m_State = State.GoToBasket;
            base.SendToBasket();
        }

        public override bool CanBeCollected()
        {
            return (m_State == State.Falling);
        }

        public override void ThrowIt(Vector2 VMin, Vector2 VMax)
        {
            m_State = State.Falling;
            base.ThrowIt(VMin, VMax);
        }
    }
}
