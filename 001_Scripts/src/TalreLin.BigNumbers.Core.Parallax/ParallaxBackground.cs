/*
 * Lets the player drag the main camera through a parallax scene. When released, the camera keeps
 * moving with a decaying speed and is pushed back when it passes the ParallaxMgr's X limits. Drag,
 * drag-start and touch-up events from every other Touchable under the same ParallaxMgr are routed
 * to this object, so dragging on any scene element pans the view. During play, the object follows
 * the camera at a fixed depth behind the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;

namespace TalreLin.BigNumbers.Core.Parallax
{
    [ExecuteInEditMode()]
    public class ParallaxBackground : Touchable
    {
        /// <summary>
        /// For the first 0.04 s of a drag, the camera stays still and the speed is held at zero.
        /// </summary>
        float m_DragWaitTime = 0.04f;

        public Vector3 m_Speed = Vector3.zero;
        Vector3 m_LastCamPos = Vector3.zero;

        public bool m_MoveOnX;
        public bool m_MoveOnY;

        public float m_FactAttenuateSpeed = 0.25f;

        public float m_DeltaSpeed = 3.0f;

        float m_DragStartTime = 0f;
        Vector3 m_DragStartPosCamera;
        Vector3 m_DragStartPosFinger;

        bool m_IsDragging = false;

        ParallaxMgr m_ParallaxMgr;

        List<Touchable> m_Touchables = new List<Touchable>();

        float LastMoveSound;
        float SoundBounceDone;
        private Touchable m_Touchable;

        void Start()
        {
            // Hooks DragStart into the base Touchable's drag-start callback.
            m_DraggedStart = DragStart;

            m_LastCamPos = Camera.main.transform.position;
            m_Speed = Vector3.zero;
            m_IsDragging = false;
            // The bounce sound stays muted for the first 15 s, because Time.time - SoundBounceDone
            // is below 1 until then.
            SoundBounceDone = Time.time + 15f;
        }

        public void DragStart()
        {
            m_IsDragging = true;
            m_DragStartTime = Time.time;
            m_DragStartPosCamera = Camera.main.transform.position;
            // When the drag started on a relayed element, its touch position is used instead of
            // this object's.
            m_DragStartPosFinger = m_Touchable != null ? m_Touchable.GetMyTouchPosition() : GetMyTouchPosition();

            m_LastCamPos = Camera.main.transform.position;

            // The drag sound plays at most once every 0.6 s.
            if (Time.time - LastMoveSound >= 0.6f)
            {
                SoundMgr.PlaySoundOnCam("SoundParallax/MoveDecor#02", 0.1f);
                LastMoveSound = Time.time;
            }

        }

        override public void OnTouchUp()
        {
            base.OnTouchUp();
            m_IsDragging = false;
        }

        override public void OnDrag()
        {
            base.OnDrag();

            Vector3 PosTouch = m_Touchable != null ? m_Touchable.GetMyTouchPosition() : GetMyTouchPosition();

            // The camera is recomputed from its drag-start position on each call, not moved step
            // by step.
            Vector3 PCam = m_DragStartPosCamera;

            if (m_ParallaxMgr == null)
                InitializeParallaxMgr();

            if (Time.time > m_DragStartTime + m_DragWaitTime)
            {
                if (m_MoveOnX)
                {
                    float Dist = PosTouch.x - m_DragStartPosFinger.x;
                    // Converts pixels to world units. Example: a 1080 px screen height with
                    // orthographic size 5 gives a divisor of 216, so a 432 px drag becomes 2, then
                    // 0.5 after the 0.25 factor.
                    Dist /= (Screen.height / Camera.main.orthographicSize);		// Le jeu est caculé en x, mais est adapté en fonction de la hauteur de l'écran
                    Dist *= m_FactAttenuateSpeed;
                    // The camera moves opposite to the finger.
                    PCam.x = m_DragStartPosCamera.x - Dist;

                    // Only X is clamped. Y is left unbounded.
                    BlockDepassementX(ref PCam);
                }
                if (m_MoveOnY)
                {
                    float Dist = PosTouch.y - m_DragStartPosFinger.y;
                    Dist /= (Screen.height / Camera.main.orthographicSize);		// Le jeu est caculé en x, mais est adapté en fonction de la hauteur de l'écran
                    Dist *= m_FactAttenuateSpeed;
                    PCam.y = m_DragStartPosCamera.y - Dist;
                }
                Camera.main.transform.position = PCam;

                // Smoothed velocity: 60% of the previous speed plus 40% of this frame's camera
                // velocity, which seeds the coasting after release.
                m_Speed = m_Speed * 0.6f + (Camera.main.transform.position - m_LastCamPos) / Time.deltaTime * 0.4f;
            }
            else
            {
                m_Speed = Vector3.zero;
            }

            m_LastCamPos = Camera.main.transform.position;
        }

        void Update()
        {
            if (ScTreasure.Inst == null || ScTreasure.Inst.m_GameIsStarted == false)
                return;

            if (m_ParallaxMgr == null)
                InitializeParallaxMgr();

            if (m_IsDragging == false)
            {
                Vector3 PCam = Camera.main.transform.position;

                // Coasting after release. Beyond the limits, the speed is pushed back by 2 ×
                // XDepassementMax per second.
                PCam += m_Speed * Time.deltaTime;

                if (PCam.x > m_ParallaxMgr.m_CamXMax)
                    m_Speed.x -= m_ParallaxMgr.XDepassementMax * 2 * Time.deltaTime;
                if (PCam.x < m_ParallaxMgr.m_CamXMin)
                    m_Speed.x += m_ParallaxMgr.XDepassementMax * 2 * Time.deltaTime;

                // Damping per frame: at 60 fps the factor is about 0.967. It never goes below 0.5,
                // which happens once deltaTime reaches 0.25 s.
                float Fact = 1.0f - 2.0f * Time.deltaTime;
                if (Fact < 0.5f)
                    Fact = 0.5f;

                m_Speed *= Fact;


                BlockDepassementX(ref PCam);

                Camera.main.transform.position = PCam;
            }

            // Skipped in edit mode, where ExecuteInEditMode still calls Update.
            if (Application.isPlaying == true)
            {
                Vector3 PosNew = Camera.main.transform.position;
                // Placed 2 units past ZMax, behind every parallax layer.
                PosNew.z = m_ParallaxMgr.ZMax + 2;
                transform.position = PosNew;
            }
        }

        void BlockDepassementX(ref Vector3 PCam)
        {
            BugFix.FailIfNull(m_ParallaxMgr, "m_ParallaxMgr is null");

            // Hard stop at the limit plus the overshoot. Example: CamXMax 25 with XDepassementMax
            // 3 clamps at 28.
            if (PCam.x > m_ParallaxMgr.m_CamXMax + m_ParallaxMgr.XDepassementMax)
            {
                PCam.x = m_ParallaxMgr.m_CamXMax + m_ParallaxMgr.XDepassementMax;
                // The bounce sound plays at most once per second, and never on the Map stage.
                if (Time.time - SoundBounceDone >= 1 && ScTreasure.Inst.GetCurrentStage() != ScTreasure.StageChoice.Map)
                {
                    SoundMgr.PlaySoundOnCam("Sound/DecorBounceBack", 0.4f);
                    SoundBounceDone = Time.time;
                }
            }
            if (PCam.x < m_ParallaxMgr.m_CamXMin - m_ParallaxMgr.XDepassementMax)
            {
                PCam.x = m_ParallaxMgr.m_CamXMin - m_ParallaxMgr.XDepassementMax;
                if (Time.time - SoundBounceDone >= 1 && ScTreasure.Inst.GetCurrentStage() != ScTreasure.StageChoice.Map)
                {
                    SoundMgr.PlaySoundOnCam("Sound/DecorBounceBack", 0.4f);
                    SoundBounceDone = Time.time;
                }
            }
        }

        private void InitializeParallaxMgr()
        {
            m_ParallaxMgr = ParallaxMgr.FindParallaxMgr(this.gameObject);

            // Handlers from a previous collection are removed before the children are gathered
            // again, so no handler is added twice.
            m_Touchables.ForEach((Touchable t) => CleanTouchable(t));
            m_Touchables.Clear();

            //Find all touchables
            m_Touchables = m_ParallaxMgr.GetComponentsInChildren<Touchable>(includeInactive: true).ToList();

            //Remove itself
            m_Touchables.RemoveAll((t) => t == this);

            //Add OnDragStart
            m_Touchables.ForEach((Touchable t) => SetTouchable(t));
        }

        private void SetTouchable(Touchable touchable)
        {
            touchable.OnDragStart += Touchable_OnDragStart;
            touchable.OnDragged += Touchable_OnDragged;
            touchable.OnTouchUpEvent += Touchable_OnTouchUpEvent;
        }

        private void CleanTouchable(Touchable touchable)
        {
            touchable.OnDragStart -= Touchable_OnDragStart;
            touchable.OnDragged -= Touchable_OnDragged;
            touchable.OnTouchUpEvent -= Touchable_OnTouchUpEvent;
        }

        private void Touchable_OnDragStart(Touchable touchable)
        {
            // Remembered so that DragStart and OnDrag read positions from the touched element.
            m_Touchable = touchable;
            DragStart();
        }

        private void Touchable_OnDragged(Touchable touchable)
        {
            OnDrag();
        }

        private void Touchable_OnTouchUpEvent(Touchable touchable)
        {
            m_Touchable = null;
            OnTouchUp();
        }
    }
}
