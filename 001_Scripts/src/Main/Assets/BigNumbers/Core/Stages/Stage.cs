/*
 * Base component for a game stage. On Start it creates its logic data, collects its child BeeSwarm
 * components and registers with the ScTreasure singleton. ScTreasure then calls the virtual hooks
 * LogicStart, LogicUpdate, EnterStage and LeaveStage, which are empty or minimal here. The
 * per-frame ManualUpdate runs only after ScTreasure reports the game started.
 */
using System;
using System.Collections;
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Bees;
using TalreLin.BigNumbers.Core.Parallax;
using static TalreLin.BigNumbers.Maths.InterpolateFct;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Stages
{
    public class Stage : MonoBehaviour
    {
        public class StageBase_Logic : PersistantData_Base
        {
        }

        public BeeSwarm[] ArrBeeSwarm { get; private set; }

        public StageBase_Logic m_Logic;

        /// <summary>
        /// Camera spot applied by EnterStage; it is protected so subclasses can choose their own.
        /// </summary>
        protected Vector3 m_CameraPosition = new Vector3(0f, 0f, -20f);

        public virtual void Start()
        {
            m_Logic = new StageBase_Logic();

            // Filled before registering, because ScTreasure.RegisterStage iterates ArrBeeSwarm to
            // file each swarm under this stage's choice.
            ArrBeeSwarm = GetComponentsInChildren<BeeSwarm>();

            if (ScTreasure.Inst)
                ScTreasure.Inst.RegisterStage(this);
            else
                Debug.Log("No ScTreasure instance");
        }

        public virtual void LogicStart()
        {
        }

        public virtual void LogicUpdate(TimeSpan _TS)
        {
        }

        public virtual void Update()
        {
            // ManualUpdate is skipped until ScTreasure exists and has set m_GameIsStarted, which
            // happens only at the end of its startup countdown.
            if (!ScTreasure.Inst || !ScTreasure.Inst.m_GameIsStarted)
            {
                return;
            }
            
            ManualUpdate();
        }

        public virtual void ManualUpdate()
        {
        }

        public virtual void EnterStage()
        {
            Camera.main.transform.localPosition = m_CameraPosition;
            // On entry, any child parallax background is frozen by zeroing its speed.
            ParallaxBackground parallaxBackground = GetComponentInChildren<ParallaxBackground>();
            if (parallaxBackground != null)
            {
                parallaxBackground.m_Speed = Vector3.zero;
            }

            BkCounterMgr.Inst.HideAlmostAllCounters();
        }

        public virtual void LeaveStage(ScTreasure.StageChoice _EnteredStage)
        {
        }

        /// <summary>
        /// Snaps the camera at once; the overload below animates the same move instead.
        /// </summary>
        public void Focus(Vector3 focus)
        {
            Camera.main.transform.localPosition = focus;
        }

        public IEnumerator Focus(Vector3 focus, float duration)
        {
            // Tweens the camera's local position from its current value to focus over duration
            // seconds, with BackEaseOut and Linear easing. It must be run as a coroutine.
            yield return StartCoroutine(AnimationUtils.Move(Camera.main.transform,
                Camera.main.transform.localPosition, focus, duration, Equations.BackEaseOut, Equations.Linear));
        }

        public void SetVisible(bool _b)
        {
            gameObject.SetActive(_b);
        }

        public virtual bool ShowUnknownInCounter()
        {
            return true;
        }
    }
}
