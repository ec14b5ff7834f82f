/*
 * Runs one bee swarm as a state machine. Fly stores the bee count and durations and switches to
 * Flying. Update notices the change through stateOld and runs the entry step, which either spawns
 * bees in a ring around the center or moves the center far upward so the bees follow it away. Time
 * in a state advances only through LogicUpdate. UpdateState ends Flying, then Escaping, when the
 * duration runs out or no bees remain; it then destroys the leftovers and returns to Empty. While
 * flying, the center jumps to a random nearby spot every 0.6 to 2.2 s.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Bank;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Data;
using TalreLin.BigNumbers.Sound;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.BigNumbers.Core.Models.Bees
{
    public class BeeSwarm : MonoBehaviour
    {
        public enum State
        {
            Empty,
            Flying,
            Escaping
        }

        [SerializeField]
        List<BeeItem> bees;
        [Range(0.0f, 1.0f)][SerializeField]
        float stateProgress;
        /// <summary>
        /// Advanced only by LogicUpdate. If nothing calls it, a state ends only when its bees are
        /// gone.
        /// </summary>
        [SerializeField]
        TimeSpan stateElapsed;
        float stateDuration;
        float escapingDuration;
        float flyingDuration;
        int flyingBeeCount;
        [SerializeField]
        State state;
        [SerializeField]
        State stateOld;
        [SerializeField]
        Transform center;
        [SerializeField]
        Transform container;

        
        public void Start()
        {
            center = (center) ? center : transform.Find("Center");
            container = (container) ? container : transform.Find("Container");
        }

        public State GetState()
        {
            return state;
        }

        public void Update()
        {
            // Entry steps run on the Update after a state is assigned, including the Escaping and
            // Empty states set by UpdateState.
            if (state != stateOld)
            {
                UpdateStateStart();
            }
            UpdateBees();
            UpdateState();
        }

        public void LogicUpdate(TimeSpan timeSpan)
        {
            stateElapsed += timeSpan;
        }

        void UpdateBees()
        {
            // Unity's == null is true for destroyed objects, so bees collected or destroyed
            // elsewhere drop out of the list here.
            bees.RemoveAll(b => b == null);
        }

        private void UpdateStateStart(State state)
        {
            this.state = state;
            UpdateStateStart();
        }

        void UpdateStateStart()
        {
            stateElapsed = new TimeSpan(0);
            // Empty has no case: entering it only resets the timer and records stateOld.
            switch (state)
            {
                case State.Flying:
                    GenerateBees(flyingBeeCount).ForEach(b => b.Fly());
                    stateDuration = flyingDuration;
                    break;
                case State.Escaping:
                    stateDuration = escapingDuration;
                    ClearBees();
                    break;
            }

            stateOld = state;
        }

		void UpdateState()
		{
			switch (state)
			{
				case State.Flying:
					// Example: 6 s elapsed of a 12 s flight gives 0.5. Losing every bee ends the
					// flight early.
					stateProgress = (float)(stateElapsed.TotalSeconds / stateDuration);
					if (bees.Count == 0 || stateProgress >= 1.0f )
					{
						state = State.Escaping;
					}
					else
					{ 
						UpdateCenter();
					}
					break;
				case State.Escaping:
					stateProgress = (float)(stateElapsed.TotalSeconds / stateDuration);
					if (bees.Count == 0 || stateProgress >= 1.0f )
                    {
                        // The bees are destroyed but stay in the list until UpdateBees prunes them
                        // on a later frame.
                        DestroyBees();
                        state = State.Empty;
					}
					break;
			}
		}

		/// <summary>
		/// Timer for moving the center. The first move comes after 1 s, and each later interval is
		/// random between 0.6 and 2.2 s.
		/// </summary>
		float duration = 1f;
		float elapsedCenter = 0;
        void UpdateCenter()
        {
            elapsedCenter += Time.deltaTime;
            if ( elapsedCenter > duration )
            {
                elapsedCenter = 0;
                duration = UnityEngine.Random.Range(0.6f, 2.2f);
                // The buzz plays only while the basket is closed and the center's viewport x lies
                // strictly between -1 and 1.
                if (!BkBasket.Inst.m_IsOpen && Mathf.Abs(Camera.main.WorldToViewportPoint(center.position).x) < 1.0f)
                {
                    SoundMgr.PlaySoundOnCam("Sound/BeesFizz", 0.2f, false);
                }

                float x = UnityEngine.Random.Range(-2f, 2f);
                float y = UnityEngine.Random.Range(-2f, 2f);
                // x and y are local offsets within ±2, but z is copied from the center's world
                // position.
                center.localPosition = new Vector3(x,y,center.position.z);
            }
        }

        List<BeeItem> GenerateBees(int beeCount)
        {
            // Reuses the swarm's own list, so the returned list is the live bees field.
            bees.Clear();

            var beeModel = ModelBank.GetModel(Model.Bees) as BeeModel;
            // Places the bees evenly on a circle of radius 1.5 around the center. For example, 6
            // bees are spaced π/3 apart.
            float angle = (2 * Mathf.PI) / beeCount;
            float x = center.position.x;
			float y = center.position.y;
            for ( var i = 0; i < beeCount; i ++ )
            {
                var bee = beeModel.CreateItem(container.gameObject, new Vector3( x + Mathf.Cos(angle * i) * 1.5f , y + Mathf.Sin(angle * i) * 1.5f, 0), 0, ItemBase.ModelType.Positiv) as BeeItem;
                bees.Add(bee);
                bee.GetComponentInChildren<SpriteAnimation>().play = true;

                var beeSteering = bee.gameObject.GetComponent<Steering>();
                beeSteering.target = center.transform;
                // Each bee chases the center at its own random top speed between 0.1 and 0.6.
                beeSteering.maxSpeed = UnityEngine.Random.Range(0.1f, 0.6f);
            }
            return bees;
        }

        void ClearBees()
        {
            // The int overload excludes the upper bound, so x is an integer from -3 to 3. y = 20
            // lifts the shared steering target far up.
            float x = UnityEngine.Random.Range(-3, 4);
            float y = 20;
			center.position = new Vector3(x, y, center.position.z);
			UpdateBees();
            bees.ForEach(b => b.Escape());
        }

        void DestroyBees()
        {
            foreach ( var bee in bees )
            {
                if ( bee.gameObject )
                {
                    UnityEngine.Object.Destroy(bee.gameObject);
                }
            }
        }

        public void Fly()
        {
            state = State.Flying;
        }

        public void Fly(float flyingDuration, int beeCount, int escapingDuration)
        {
            flyingBeeCount = beeCount;
			this.flyingDuration = flyingDuration;
            this.escapingDuration = escapingDuration;
			Fly();
        }

        /// <summary>
        /// Screen aspect ratio. For example, 1920 by 1080 gives about 1.78.
        /// </summary>
        public float GetCurrentRatio()
        {
            return Screen.width / (float)Screen.height;
        }
    }
}
