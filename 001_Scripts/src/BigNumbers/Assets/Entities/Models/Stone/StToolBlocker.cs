/*
 * A generator that blocks the way to the next mini scene. It waits until no Opened rocks remain in
 * the current scene, then becomes Buyable four seconds later. Buying it through
 * StartStateConstructing advances m_CurrentMiniScene and builds the next scene with the camera
 * XMin held back. After two seconds it moves XMin to the new scene.
 */
using TalreLin.BigNumbers.Actions;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Stones
{

    public class StToolBlocker : GeneratorBase
    {

        bool m_DoAppear = false;
        float m_StartTime = 0.0f;
        float m_StartConstructingTime = 0.0f;
        public override void ManualUpdate()
        {
            base.ManualUpdate();

            if (m_DoAppear)
            {
                if (m_Logic.m_State == State.Opened)
                {
                    if ((Time.time > m_StartTime + 4.0f))
                    {
                        m_Logic.m_State = State.Buyable;
                        SetGraphicState_Buyable();
                    }
                }
            }
            else
            {
                // Until the blocker is due to appear, its cost bubble is kept hidden.
                if (m_CostBubble != null)
                {
                    m_CostBubble.gameObject.SetActive(false);
                }

                if (m_Logic.m_State == State.Opened)
                {
                    // Once the last rock leaves the Opened state, the four-second appearance delay
                    // starts.
                    if (StStage.Inst.CountLeftRocksInMiniScene() == 0)
                    {
                        m_DoAppear = true;
                        m_StartTime = Time.time;
                    }
                }
            }

        }

        public override bool StartStateConstructing()
        {
            // At most one attempt every 5 s. The time is recorded before the base call, so a
            // refused base call also starts the wait.
            if (Time.time < m_StartConstructingTime + 5.0f)
                return false;

            m_StartConstructingTime = Time.time;

            if (base.StartStateConstructing())
            {

                StStage.Inst.m_Logic.m_CurrentMiniScene++;
                // With true, XMin stays put; the queued action below moves it after 2 s, so the
                // camera keeps the old scene reachable until then.
                StStage.Inst.CreateNextMiniScene(true); //delay is true

                ActionSerie _series = new ActionSerie();
                _series.AddAction(new ActionWait(2.0f));

  
                ActionDelegate _action = new ActionDelegate();

                _action.StartActionEvent += () =>
                {
                        StStage.Inst.SetXMin(StStage.Inst.GetCurrentMiniSceneXMin());
                };

                _series.AddAction(_action);
                
                MActionManager.Add(_series);

                return true;
            }

            return false;
        }
    }

}
