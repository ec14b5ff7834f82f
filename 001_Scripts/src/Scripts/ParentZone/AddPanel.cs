/*
 * Runs a carousel of purchase buttons: one sits at a center anchor with its buy options shown, and
 * the rest stack behind left and right anchors with fading alpha. Init lays out the active
 * buttons, and Next and Prec swap the center button with the front of the right or left stack.
 * These moves are tweens queued on a single ActionManager, which Update drives every frame. Each
 * move is a series: detach the button from its side list and shift the others one slot, tween it
 * to its anchor, then record it as current or at the front of a side list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.BigNumbers.Menus.ParentZone
{
    using Actions;
    using Maths;

    public class AddPannel : MonoBehaviour
    {
        /// <summary>
        /// All carousel buttons in order; Init removes the ones inactive in the hierarchy, so a
        /// later Init cannot bring a removed button back.
        /// </summary>
        public List<BT_AddPannel> m_LBtAdd;
        /// <summary>
        /// Side stacks, front first: index 0 is the button that Prec or Next moves to the center.
        /// </summary>
        public List<BT_AddPannel> m_LBtAddLeft;
        public List<BT_AddPannel> m_LBtAddRight;
        public BT_AddPannel m_Current;
        [SerializeField] GameObject m_Center;
        [SerializeField] GameObject m_Left;
        [SerializeField] GameObject m_Right;
        [SerializeField] GameObject m_BTLeft;
        [SerializeField] GameObject m_BTRight;

        void Start()
        {
            Init();
            mActManager.Start();
        }

        void Update()
        {
            mActManager.Update();
        }

        void OnDisable()
        {

        }

        /// <summary>
        /// Needs at least one active button in m_LBtAdd, since slot 0 is placed at the center
        /// without a check; the center button's buy options are left as they are.
        /// </summary>
        public void Init()
        {
            m_BTLeft.SetActive(true);
            m_BTRight.SetActive(true);
            m_LBtAddLeft.Clear();
            m_LBtAddRight.Clear();
            m_Current = null;

            FilterDisabledPurchases();

            m_LBtAdd[0].transform.position = m_Center.transform.position;
            m_LBtAdd[0].transform.rotation = m_Center.transform.rotation;

            m_Current = m_LBtAdd[0];
            ((SpriteRenderer)m_Current.m_Root.GetComponent<Renderer>()).color = new Color(1, 1, 1, 1);

            for (int i = 1; i < m_LBtAdd.Count; i++)
            {
                // The button at index i sits i-1 units below and behind m_Right, with alpha
                // 2/e^(i+1): i=1 gives about 0.27, i=2 about 0.10.
                m_LBtAdd[i].transform.position     = m_Right.transform.position + new Vector3(0, -(i-1), (i-1));
                m_LBtAdd[i].transform.rotation     = m_Right.transform.rotation;
                m_LBtAddRight.Add(m_LBtAdd[i]);
                ((SpriteRenderer)m_LBtAdd[i].m_Root.GetComponent<Renderer>()).color = new Color(1, 1, 1, 2f/Mathf.Exp(i + 1));
                m_LBtAdd[i].SetActiveBuyOptions(false);
            }
        }

        /// <summary>
        /// Remove the disabled BT_AddPannels in m_LBtAdd
        /// </summary>
        private void FilterDisabledPurchases()
        {
            // Walks backwards so that RemoveAt does not shift any index still to be checked.
            for (int _i = m_LBtAdd.Count - 1; _i >= 0; _i--) {
                if (!m_LBtAdd[_i].gameObject.activeInHierarchy) {
                    m_LBtAdd.RemoveAt(_i);
                }
            }
        }

        /// <summary>
        /// Builds a parallel 0.25 s QuadEaseIn tween of position, x rotation and, when a sprite is
        /// found, alpha.
        /// </summary>
        ActionBase ComputeAction(GameObject _go, Vector3 _p, float _yRot, float _alpha = 1.0f)
        {
            ActionParallel _ActPara = new ActionParallel();

            float p_FromRotX    = _go.transform.rotation.eulerAngles.x;
            float p_ToRotX      = _yRot;
            // eulerAngles.x is read in the range 0 to 360, so a start near 0 heading to, say, 310
            // becomes 360→310 instead of sweeping 0→310.
            if(p_FromRotX > -1 && p_FromRotX < 1 && p_ToRotX > 180)
            {
                p_FromRotX      = 360;
            }
            // When the start is above 180, any target below 180 is replaced by 360, e.g. 310
            // toward 0 becomes 310→360.
            if(p_FromRotX > 180 && p_ToRotX < 180)
            {
                p_ToRotX        = 360;
            }

            ActionInterpolateVec3 ActIntV = new ActionInterpolateVec3(InterpolateFct.Equations.QuadEaseIn, _go.transform.position, _p, 0.25f, null);
            ActIntV.m_UpdateValue += () =>
            {
                _go.transform.position = ActIntV.GetValue();
            };
            ActionInterpolate ActIntZ = new ActionInterpolate(InterpolateFct.Equations.QuadEaseIn, p_FromRotX, p_ToRotX, 0.25f, null);
            ActIntZ.m_UpdateValue += () =>
            {
                Vector3 rot = _go.transform.rotation.eulerAngles;
                rot.x = ActIntZ.GetValue();
                _go.transform.rotation = Quaternion.Euler(rot);
            };

            // GetComponentInChildren also checks _go itself; without a SpriteRenderer only
            // position and rotation are tweened.
            SpriteRenderer Sprt = _go.GetComponentInChildren<SpriteRenderer>();
            if(Sprt!= null)
            {
                float p_FromAlpha = Sprt.color.a;
                ActionInterpolate ActIntAlpha = new ActionInterpolate(InterpolateFct.Equations.QuadEaseIn, p_FromAlpha, _alpha, 0.25f, null);
                ActIntAlpha.m_UpdateValue += () =>
                {
                    Color col   = Sprt.color;
                    col.a       = ActIntAlpha.GetValue();
                    Sprt.color  = col;
                };
                _ActPara.AddAction(ActIntAlpha);
            }

            _ActPara.AddAction(ActIntZ);
            _ActPara.AddAction(ActIntV);

            return _ActPara;
        }

        /// <summary>
        /// Builds a series: take _bt out of its side list and re-space the others, tween _bt to
        /// _toGo's position and x rotation at full alpha, then file it by _v.
        /// </summary>
        ActionBase ComputeAction(BT_AddPannel _bt, GameObject _toGo, int _v)
        {
            ActionSerie _ActSer = new ActionSerie();
            ActionDelegate _ActDel = new ActionDelegate();
            _ActDel.StartActionEvent += () =>
            {
                // A button found in neither side list, such as the current one, is moved without
                // any re-spacing.
                if(m_LBtAddLeft.Contains(_bt))
                {
                    m_LBtAddLeft.Remove(_bt);
                    ActionParallel _ActPara = new ActionParallel();
                    for (int _i = 0; _i < m_LBtAddLeft.Count; _i++) {
                        // Removing from the left moves remaining left buttons by (0,-1,-1) and
                        // right ones by (0,-1,+1); the alpha for index i is 2/e^(i+2), so index 0
                        // gets about 0.27, as in Init.
                        Vector3 pt      = m_LBtAddLeft[_i].gameObject.transform.position + new Vector3(0, -1, -1);
                        _ActPara.AddAction(ComputeAction(m_LBtAddLeft[_i].gameObject, pt,  50, 2f/Mathf.Exp(_i + 2)));
                    }
                    for (int _i = 0; _i < m_LBtAddRight.Count; _i++) {
                        Vector3 pt      = m_LBtAddRight[_i].gameObject.transform.position + new Vector3(0, -1, +1);
                        _ActPara.AddAction(ComputeAction(m_LBtAddRight[_i].gameObject, pt,  310, 2f/Mathf.Exp(_i + 2)));
                    }
                    mActManager.Add(_ActPara);
                    return;
                }
                if(m_LBtAddRight.Contains(_bt))
                {
                    m_LBtAddRight.Remove(_bt);
                    ActionParallel _ActPara = new ActionParallel();
                    for (int _i = 0; _i < m_LBtAddRight.Count; _i++) {
                        // Removing from the right moves remaining right buttons by (0,+1,-1), one
                        // Init spacing step toward m_Right, and left buttons by (0,+1,+1).
                        Vector3 pt      = m_LBtAddRight[_i].gameObject.transform.position + new Vector3(0, +1, -1);
                        _ActPara.AddAction(ComputeAction(m_LBtAddRight[_i].gameObject, pt,  310, 2f/Mathf.Exp(_i + 2)));
                    }
                    for (int _i = 0; _i < m_LBtAddLeft.Count; _i++) {
                        Vector3 pt      = m_LBtAddLeft[_i].gameObject.transform.position + new Vector3(0, +1, +1);
                        _ActPara.AddAction(ComputeAction(m_LBtAddLeft[_i].gameObject, pt,  50, 2f/Mathf.Exp(_i + 2)));
                    }

                    mActManager.Add(_ActPara);
                }
            };
            _ActSer.AddAction(_ActDel);
            float _toRot        = _toGo.transform.rotation.eulerAngles.x;        
            _ActSer.AddAction(ComputeAction(_bt.gameObject, _toGo.transform.position, _toRot, 1));
            ActionDelegate _ActDel2 = new ActionDelegate();
            _ActDel2.StartActionEvent += () =>
            {
                // 0 makes _bt current and shows its buy options; -1 and 1 push it to the front of
                // the left or right list and hide the buy options of m_Current as it is when this
                // step runs.
                switch(_v)
                {
                    case 0:
                        m_Current = _bt;
                        m_Current.SetActiveBuyOptions(true);
                        break;
                    case -1:
                        m_LBtAddLeft.Insert(0, _bt);
                        m_Current.SetActiveBuyOptions(false);
                        break;
                    case 1:
                        m_LBtAddRight.Insert(0, _bt);
                        m_Current.SetActiveBuyOptions(false);
                        break;
                }
            };
            _ActSer.AddAction(_ActDel2);

            return _ActSer;
        }

        /// <summary>
        /// Moves the current button to the left anchor and the front of the right stack to the
        /// center.
        /// </summary>
        public void Next()
        {
            // Pending actions are ended and cleared first, since the new tweens start from the
            // transforms and side lists as they stand.
            mActManager.ToTheEnd();
            mActManager.Clear();
            ActionParallel _ActPara = new ActionParallel();
            BT_AddPannel NextCurrent = null;
            if(m_LBtAddRight.Count > 0)
            {
                NextCurrent = m_LBtAddRight[0];
            }
            // With an empty right stack, an empty parallel is queued and nothing moves.
            if(NextCurrent != null)
            {
                _ActPara.AddAction(ComputeAction(m_Current, m_Left, -1));
                _ActPara.AddAction(ComputeAction(NextCurrent, m_Center, 0));
                Color ColFrom = new Color(1, 1, 1, 1);
                // The outgoing button's root fades from alpha 1 to 2/e^2, about 0.27, which
                // matches the front slot of a stack.
                Color ColTo = new Color(1, 1, 1, 2f/Mathf.Exp(2));
                _ActPara.AddAction(ComputeColorAct(m_Current.m_Root, ColFrom, ColTo));
            }
            mActManager.Add(_ActPara);
        }

        /// <summary>
        /// Tweens the color of the SpriteRenderer on _go itself over 0.35 s.
        /// </summary>
        ActionBase ComputeColorAct(GameObject _go, Color _from, Color _to)
        {
            SpriteRenderer SR = _go.GetComponent<Renderer>() as SpriteRenderer;
            ActionInterpolateColor ActI = new ActionInterpolateColor(InterpolateFct.Equations.QuadEaseIn, _from, _to, 0.35f, null);
            ActI.m_UpdateValue += () =>
            {
                SR.color = ActI.GetValue();
            };
            return ActI;
        }

        /// <summary>
        /// Mirror of Next: the current button goes to the right anchor and the front of the left
        /// stack comes to the center.
        /// </summary>
        public void Prec()
        {
            mActManager.ToTheEnd();
            mActManager.Clear();
            ActionParallel _ActPara = new ActionParallel();
            BT_AddPannel NextCurrent = null;
            if(m_LBtAddLeft.Count > 0)
            {
                NextCurrent = m_LBtAddLeft[0];
            }
            if(NextCurrent != null)
            {
                _ActPara.AddAction(ComputeAction(m_Current, m_Right, 1));
                _ActPara.AddAction(ComputeAction(NextCurrent, m_Center, 0));

                Color ColFrom = new Color(1, 1, 1, 1);
                Color ColTo = new Color(1, 1, 1, 2f/Mathf.Exp(2));
                _ActPara.AddAction(ComputeColorAct(m_Current.m_Root, ColFrom, ColTo));
            }
            mActManager.Add(_ActPara);
        }
        void OnValidate()
        {

        }

        void UpdateDrag()
        {

        }

        /// <summary>
        /// One manager holds every queued tween; Start starts it and Update advances it each frame.
        /// </summary>
        ActionManager mActManager = new ActionManager();
    }
}
