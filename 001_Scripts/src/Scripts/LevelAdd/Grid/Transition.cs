/*
 * Plays a cloud-cover transition between stages through a static instance set in Awake. GoTo,
 * accepted only while idle, stores the goal and lines up ten child clouds in shuffled order.
 * Update then shows one cloud every 0.02 seconds and switches the stage once all ten are up. It
 * then pushes the clouds outward from the camera while fading them over half a second, and
 * restores them at the end. The clouds are the first ten SpriteRenderers found under the object,
 * inactive ones included, so at least ten must exist.
 */
using TalreLin.BigNumbers;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using System.Collections.Generic;
using TellaRel;

namespace TalreLin.BigNumbers.Core.Animation
{
    public class Transition : MonoBehaviour
    {
        public static Transition Inst;

        private float m_StartLength = 0.5f;
        private float m_EndLength = 0.5f;

        private ScTreasure.StageChoice m_Goal;

        enum State
        {
            NoTransition,
            StartTransition,
            EndTransition
        }
        State m_State;


        bool JustStartedEnd = false;
        private Material m_Material;

        private float m_StartTime = 0f;
        private float m_NuageTime = 0f;
        private int m_NbNuage = 0;
        private float m_TransNuage = 0;
        private Color NuageColor;
        private float m_AlphaRotation;

        UnityEngine.SpriteRenderer[] NuageTab;
        List<int> ListNuage = new List<int>();
        List<Vector3> ListNuagePos = new List<Vector3>();
        
        void Awake()
        {
            Inst = this;
            NuageTab = transform.GetComponentsInChildren<SpriteRenderer>(true);
            m_NuageTime = Time.time;
        }
        private void Update()
        {
            if (JustStartedEnd == true)
            {
                // This runs after StartEnd, once every cloud is visible, so the stage swap happens
                // behind full cover.
                ScTreasure.Inst.SetCurrentStage(m_Goal);
                m_StartTime = Time.time;
                JustStartedEnd = false;
            }

            //Start Transition
            if (m_State == State.StartTransition)
            {
                if (Time.time - m_NuageTime >= 0.02f)
                {
                    // ListNuage holds the shuffled order, so the clouds appear in a random
                    // sequence.
                    NuageTab[ListNuage[m_NbNuage]].gameObject.SetActive(true);
                    m_NuageTime = Time.time;
                    m_NbNuage++;
                }

                if (m_NbNuage >= 10)
                {
                    m_NbNuage = 0;
                    StartEnd();
                    return;
                }
            }
            //End Transition
            else if (m_State == State.EndTransition)
            {
                m_TransNuage += Time.deltaTime * 2;
                for (int i = 0; i < 10; i++)
                {
                    // The step is proportional to the cloud's offset from the camera, so clouds
                    // farther out move faster.
                    NuageTab[i].transform.position += (NuageTab[i].transform.position - Camera.main.transform.localPosition) * Time.deltaTime * 2;
                    // Each cloud fades at its own rate of 1 + 0.5 times its shuffled value.
                    // m_TransNuage grows by 2 per second, so a value of 0 reaches zero alpha after
                    // 0.5 s, and a value of 9 (factor 5.5) after about 0.09 s.
                    Color color = new Vector4(1f, 1f, 1f, 1 - (m_TransNuage * (1f + ListNuage[i] * 0.5f)));
                    NuageTab[i].color = color;
                }
                m_NuageTime = Time.time;

                if (m_TransNuage >= 1)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        NuageTab[i].gameObject.SetActive(false);
                        NuageTab[i].color = new Color(1f, 1f, 1f, 1f);
                        NuageTab[i].transform.localPosition = ListNuagePos[i];
                    }
                    m_TransNuage = 0;
                    // Dropping the ten entries leaves both lists empty, so the next
                    // StartTransition fills them from scratch.
                    ListNuagePos.RemoveRange(0, 10);
                    ListNuage.RemoveRange(0, 10);
                    m_State = State.NoTransition;
                }

            }

        }

        void StartTransition()
        {
            m_State = State.StartTransition;
            m_StartTime = Time.time;
            SoundMgr.PlaySoundOnCam("Sound/EnterInStage", 0.4f, false, 0);

            //Nuage
            for (var i = 0; i < 10; i++)
            {
                ListNuage.Add(i);
                ListNuagePos.Add(NuageTab[i].transform.localPosition);
            }

            ListNuage.Shuffle();
        }
        void StartEnd()
        {
            m_State = State.EndTransition;
            JustStartedEnd = true;
        }
        void End()
        {
            m_State = State.NoTransition;
        }

        public static bool IsPlayingCloudsTransition()
        {
            return Inst.m_State != State.NoTransition;
        }

        public static void GoTo(ScTreasure.StageChoice _goal)
        {
            if (Inst.m_State == State.NoTransition)
            {
                // A call made while a transition is running is ignored entirely, including the
                // tutorial reset.
                TutoManager.Instance.ResetAllTuto();
                Inst.m_Goal = _goal;
                Inst.StartTransition();
            }
        }
    }
}
