/*
 * Bee item that records whether it is flying, escaping or headed to the basket. Tapping it sends
 * it to the basket, enlarged fourfold. Entering the basket switches off the Steering component on
 * its own object.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Bees
{
    public class BeeItem : ItemBase
    {
        
        [SerializeField]
        State state;
        [SerializeField]
        State stateOld;
        
        Steering steering;
        
        public enum State
        {
            None,
            Flying,
            Escaping,
            Basket
        }

        public override Model GetModelName()
        {
            return Model.Bees;
        }
        
        public void Start()
        {
            // Cached from the children, while SetIsInBasket and Escape look Steering up on the
            // bee's own object.
            steering = GetComponentInChildren<Steering>();
        }

        public void Update()
        {
        }

        public override void SetIsInBasket(bool _b)
        {
            base.SetIsInBasket(_b);
            if (_b)
            {
                Steering steering = gameObject.GetComponent<Steering>();
                if(steering != null)
                {
                    steering.enabled = false;
                }
            }
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            // && binds tighter than ||, so the in-basket test guards only the Flying case. An
            // Escaping bee is sent whatever m_IsInBasket says.
            if ( !m_IsInBasket && state == State.Flying || state == State.Escaping )
            {
                SendToBasket();
            }
        }

        public override void SendToBasket()
        {
            state = State.Basket;
            ActivatePhysic(false);

            // Scale example: a bee at x scale 1 becomes 4 on x and y, while one already at 4 or
            // more keeps its size. z is never changed.
            if(transform.localScale.x < 4f)
            {
                transform.localScale = new Vector3( transform.localScale.x * 4f ,transform.localScale.y * 4f , transform.localScale.z);
            }

            base.SendToBasket();

        }

        public void Fly()
        {
            state = State.Flying;
        }

        public void Escape()
        {
            state = State.Escaping;
            Steering steering = (gameObject) ? GetComponent<Steering>() : null;
            if(gameObject != null && steering)
            {
                // Escaping bees stop wandering. BeeSwarm moves their steering target far upward
                // just before calling Escape.
                steering.wanderEnabled = false;
            }

        }
    }
}
