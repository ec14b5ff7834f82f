/*
 * Per-frame input dispatcher that finds the Touchable under a touch or mouse press and forwards
 * down, drag, stationary, over and up callbacks to it. Zenject calls Initialize once and Tick
 * every frame. Tick runs ManualUpdate, which uses touches when any exist and the primary mouse
 * button otherwise. Touches are matched to touchables through the finger id stored in
 * Touchable.m_ID, while the mouse keeps its pressed touchable in focused. CurrentState,
 * CurrentTouchable and HasStartDraging describe only the current frame.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace TalreLin.BigNumbers.Utilities
{
    public class TouchableManager : IInitializable, ITickable
    {
        /// <summary>
        /// Input phase reported in CurrentState; None means there was no input this frame or input
        /// is blocked.
        /// </summary>
        public enum TouchState
        {
            ClickDown,
            ClickUp,
            Stationnary,
            Drag,
            None
        }
        /// <summary>
        /// Compared with Input.mousePosition distances, so it is in screen pixels.
        /// </summary>
        private readonly float m_MouseScrollThreshold = 2f;// 2 pixels IOS2
        /// <summary>
        /// In seconds, compared with Time.time: how long the mouse must rest before the drag origin
        /// moves to it.
        /// </summary>
        private readonly float m_DragTimeTreshold = 0.5f;

        /// <summary>
        ///  true si start drag
        /// </summary>
        public bool HasStartDraging { get; private set; } = false;

        /// <summary>
        /// return the last touchable touched par the mouse or the Finger
        /// </summary>
        public Touchable CurrentTouchable { get; private set; } = null;
        public TouchState CurrentState { get; private set; } = TouchState.None;// cliquer ou tenir ou drager
        public bool m_BlockInput = false;
        public static TouchableManager Instance = null;
        public List<Touchable> m_LTouchable;
        public TextMesh Debug1;
        public TextMesh Debug2;


        /// <summary>
        /// Methode qui enregistre un touchable
        /// On m'appelle moi meme pour me dire qu'il veut que j'enregistre 
        /// un touchable pour les clics
        /// </summary>
        /// <param name="_t"></param>
        public void Register(Touchable _t)
        {
            //pas deux fois le meme
            if (!m_LTouchable.Contains(_t))
            {
                // Register must not run before ManualStart creates the list.
                m_LTouchable.Add(_t);
                // Gives the touchable a back-reference to this manager; UnRegister clears it.
                _t.MTouchManager = this;
            }
        }
        public void UnRegister(Touchable _t)
        {
            m_LTouchable.Remove(_t);
            _t.MTouchManager = null;
        }

        
        
        //mousepos at mousedown
        private Vector3 m_MousePosStart;
        private Vector3 m_MouseLastPos;

        private float m_StartDragTime;

        /// <summary>
        /// True between a mouse press and its release, whether or not the press hit a touchable.
        /// </summary>
        private bool hold = false;

        /// <summary>
        /// Set only by mouse presses that hit a touchable, and cleared on release; touches use m_ID
        /// instead.
        /// </summary>
        public Touchable focused = null;// objet au premier plan

        public void Initialize()
        {
            ManualStart();
        }
        public void ManualStart()
        {
            // Each new manager overwrites Instance, so the static points at the last one
            // initialized.
            Instance = this;
            m_LTouchable = new List<Touchable>(100);
            Input.multiTouchEnabled = true;
        }



        public void ComputeUsingTouch()
        {
            if (Debug1)
                Debug1.text = "TouchCount :" + Input.touchCount + " multitoucheenabled " + Input.multiTouchEnabled;

            // Touches are handled in order, so with several fingers CurrentState and
            // CurrentTouchable end up from the last touch processed.
            foreach (Touch _touch in Input.touches)
            {
                if (_touch.phase == TouchPhase.Began)
                {
                    HasStartDraging = false;
                    CurrentState = TouchState.ClickDown;

                    //on a toucher
                    Touchable _t = GetTouchableAtPosition(_touch.position);
                    if (_t != null)
                    {
                        // Touchables hit by a touch are registered on the spot, since later phases
                        // only search m_LTouchable.
                        if (!m_LTouchable.Contains(_t))
                            Register(_t);
                        CurrentTouchable = _t;

                        // Storing the finger id lets GetTouchableFromTouchID find this touchable
                        // in later phases of the same touch.
                        _t.m_ID = _touch.fingerId;
                        _t.OnTouchDown();
                        if (Debug2)
                            Debug2.text = "";
                    }
                }
                else if (_touch.phase == TouchPhase.Moved || _touch.phase == TouchPhase.Stationary)//on garde le touch dans un etat
                {
                    Touchable _t = GetTouchableFromTouchID(_touch.fingerId);

                    if (_touch.phase == TouchPhase.Moved)
                    {
                        HasStartDraging = true;
                        CurrentState = TouchState.Drag;
                    }
                    if (_touch.phase == TouchPhase.Stationary)
                        CurrentState = TouchState.Stationnary;

                    if (_t != null)
                    {
                        CurrentTouchable = _t;
                        if (_touch.phase == TouchPhase.Moved)
                            _t.OnDrag();
                        if (_touch.phase == TouchPhase.Stationary)
                            _t.OnStationnary();
                        _t.OnTouchOver();
                    }

                }
                else if (_touch.phase == TouchPhase.Canceled || _touch.phase == TouchPhase.Ended)
                {
                    if (Debug2)
                        Debug2.text = "finger " + _touch.fingerId + " just released ...";

                    CurrentState = TouchState.ClickUp;

                    Touchable _t = GetTouchableFromTouchID(_touch.fingerId);
                    if (_t != null)
                    {
                        CurrentTouchable = _t;

                        if (Debug2)
                            Debug2.text = "finger obj " + _touch.fingerId + " was found";
                        // Clearing the id stops a later touch that reuses this finger id from
                        // matching this touchable.
                        _t.m_ID = -1;
                        _t.OnTouchUp();
                        if (Debug2)
                            Debug2.text = "finger " + _touch.fingerId + " was released";
                    }
                    else if (Debug2)
                        Debug2.text = "finger " + _touch.fingerId + " cantfind s " + m_LTouchable.Count;
                }
            }
        }
        public void ComputeUsingMouse()
        {
            // Runs before the button-down check, so the press frame itself gets no drag or
            // stationary callback; those start on the next frame.
            if (hold)
            {
                // Drag is measured from m_MousePosStart. Pressing at (100,100) and moving to
                // (110,100) gives 10 pixels, above the 2-pixel threshold, so the touchable gets
                // OnDrag.
                if ((Input.mousePosition - m_MousePosStart).magnitude > m_MouseScrollThreshold)
                {
                    HasStartDraging = true;
                    CurrentState = TouchState.Drag;
                    if (focused)
                    {
                        focused.OnDrag();
                    }
                }
                else
                {
                    CurrentState = TouchState.Stationnary;
                    if (focused)
                    {
                        focused.OnStationnary();
                    }
                }
                // Moving beyond the threshold since the last sample restarts the rest timer.
                // Resting longer than m_DragTimeTreshold moves m_MousePosStart to the cursor. So
                // after a 0.6 second pause, the next frames report Stationnary until the mouse
                // moves more than 2 pixels again.
                if ((Input.mousePosition - m_MouseLastPos).magnitude > m_MouseScrollThreshold)// trembler
                {
                    m_MouseLastPos = Input.mousePosition;
                    m_StartDragTime = Time.time;
                }
                else if (Time.time - m_StartDragTime > m_DragTimeTreshold)
                {
                    m_MousePosStart = Input.mousePosition;
                    m_MouseLastPos = Input.mousePosition;
                    m_StartDragTime = Time.time;

                }
                if (focused)
                {
                    focused.OnTouchOver();
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                hold = true;
                CurrentState = TouchState.ClickDown;
                HasStartDraging = false;

                // on a toucher
                // soit au sol
                //soit un objet 
                Touchable _t = GetTouchableAtPosition(Input.mousePosition);
                if (_t != null)
                {
                    CurrentTouchable = _t;
                    focused = _t;
                    m_MousePosStart = Input.mousePosition;
                    m_MouseLastPos = Input.mousePosition;
                    m_StartDragTime = Time.time;
                    focused.OnTouchDown();
                }
            }
            // Checked after the press, so a press and release in the same frame ends as ClickUp,
            // with OnTouchDown and OnTouchUp both sent.
            if (Input.GetMouseButtonUp(0))
            {
                CurrentState = TouchState.ClickUp;
                hold = false;
                if (focused)
                {
                    focused.OnTouchUp();
                    focused = null;
                }
            }
        }

        /// <summary>
        /// Called every frame when computing the Ticks inputs 
        /// </summary>
        public void Tick()
        {
            ManualUpdate();
        }
        /// <summary>
        /// Can be Called when ITick.Tick is not called by Unity update in some cases
        /// </summary>
        public void ManualUpdate()
        {
            // While blocked, no callbacks reach any touchable, including OnTouchUp for a press
            // already in progress.
            if (m_BlockInput)
            {
                CurrentState = TouchState.None;
                CurrentTouchable = null;
                HasStartDraging = false;
                return;
            }
            // Reset every frame so the state reflects only this frame's input.
            CurrentState = TouchState.None;
            if (Input.touchCount == 0)
                ComputeUsingMouse();
            else
                ComputeUsingTouch();

            // With no input this frame, the per-frame outputs are cleared so readers never see a
            // stale touchable.
            if (CurrentState == TouchState.None)
            {
                CurrentTouchable = null;
                HasStartDraging = false;
            }
        }

        public Touchable GetTouchableFromTouchID(int ID)
        {
            for (int i = 0; i < m_LTouchable.Count; i++)
            {
                // Null entries are skipped; the first touchable whose m_ID matches wins.
                if (m_LTouchable[i] != null &&
                    m_LTouchable[i].m_ID == ID)
                {
                    return m_LTouchable[i];
                }
            }
            return null;
        }
        public Touchable GetTouchableAtPosition(Vector2 Pos)
        {
            Vector3 firstpoint = new Vector3((float)Pos.x, (float)Pos.y, 0);
            Touchable T = null;

            Ray ray = Camera.main.ScreenPointToRay(firstpoint);
            //slectionner le layer
            RaycastHit _HitInfo;

            // The mask selects every layer except Puzzle, Ground and Ignore Raycast, so colliders
            // on those layers neither block the ray nor return a hit.
            int layer = 1 << LayerMask.NameToLayer("Puzzle") | 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Ignore Raycast");
            layer = ~layer;
            if (Physics.Raycast(ray, out _HitInfo, 10000f, layer))
            {
                // The Touchable may sit on the hit collider or on its direct parent; one placed
                // higher up is not found.
                T = _HitInfo.collider.GetComponent<Touchable>();
                if (!T && _HitInfo.collider.transform.parent)
                    T = _HitInfo.collider.transform.parent.GetComponent<Touchable>();
            }
            return T;
        }

    }
}
