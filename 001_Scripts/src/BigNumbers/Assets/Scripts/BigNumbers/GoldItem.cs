/*
 * A gold item that sits on a wall and goes to the basket when tapped. A tap only acts while the
 * item is not in the basket and still OnWall. SendToBasket records GoToBasket and turns physics
 * off before the base move.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldItem : ItemBase
    {
        public enum State
        {
            OnWall,
            GoToBasket,
            None,
        }
        public State m_State = State.OnWall;

        #region M_Interface
        public override Model GetModelName() { return Model.Gold; }
        #endregion

        #region Interaction
        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (!m_IsInBasket && m_State == State.OnWall)
            {
                SendToBasket();
            }
        }

        public override void SendToBasket()
        {
            m_State = State.GoToBasket;
            // Physics is off before the base method moves the item, so the item is not pushed
            // around on its way to the basket.
            ActivatePhysic(false);
            base.SendToBasket();
        }
        #endregion
    }

}
