/*
 * Turns the mouse into a grabbing hand over the basket. While the fire button is held, Update
 * collects positive items near the cursor from compatible trays, cancels negative tray items
 * against held ones, drags the held items in a dice-shaped cluster and shows their total in a
 * bubble. On release the transformation manager may take the hand; otherwise the items go back
 * into trays, with reorder or settle animations queued in a private ActionManager that Update
 * advances first each frame. ChangeHandToSup and ChangeHandToInf regroup held items by tens into
 * the next column up or down. Items leave their tray when collected and return through
 * PlaceItemInTray.
 */
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Sound;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Apples;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Basket
{
    public class BkHand
    {
        /// <summary>
        /// Drag modes. Update sets MoveAttract on each press and None on every frame the button is
        /// up. Collection and subtraction act only in MoveAttract, and collection also acts with an
        /// empty hand. MoveOnlyOne switches to MoveAttract once the hand stays within the model's
        /// attraction distance for the model's attraction delay.
        /// </summary>
        public enum State
        {
            None,
            WaitingAfterClic,
            MoveOnlyOne,
            MoveAttract
        }

        /// <summary>
        /// Visual hand object, created on the first press and reused after that; it is null until
        /// then, and SetHandOnOff and the position update check for that.
        /// </summary>
        private GameObject m_GO;

        /// <summary>
        /// Items currently carried: they are out of their tray's item manager, have physics off and
        /// have m_IsInHand set.
        /// </summary>
        public List<ItemBase> m_LItem = new List<ItemBase>();
        public Vector3 m_HandPos;                                               // position de la main
        /// <summary>
        /// Power of ten of the column the hand works in, so 0 is units; used for the bubble value
        /// and to pick transfo cages.
        /// </summary>
        public int m_CurrentColumn;                                          // colonne courante de la main

        /// <summary>
        /// Fraction of the remaining distance that held items cover per second while following the
        /// hand; see MoveLItem.
        /// </summary>
        private float m_HandSpeed = 15.0f;
        private float m_CollectionDist = 1.0f;                            // Distance de detection de candy devant la main  
        /// <summary>
        /// Trays the hand may take from or drop into, computed from the tray under the press and
        /// refreshed every frame by MoveLItem.
        /// </summary>
        public List<BkTray> m_LCompatibleTray = new List<BkTray>();         //Liste des Colonnes compatibles avec l'action 

        private State m_State;
        private Vector3 m_StartingClicPos;
        private float m_StartingClicTime;

        public List<ItemBase> m_LItemMoving = new List<ItemBase>(); //Liste de Items en mouvement au relachement, on attend la fin des mouvements
        /// <summary>
        /// Item count the bubble was last built for. Update rebuilds the bubble only when the count
        /// differs, and the value is reset to 0 on each press and release.
        /// </summary>
        private int m_ValueInBubble = -1;
        /// <summary>
        /// Offset of the value bubble, used both as its local position under the hand and as its
        /// offset from the items' centroid in MoveBubble.
        /// </summary>
        private Vector3 m_PosTxtInBubble = new Vector3(-1.7f, 0.5f, -3.1f);

        protected GameObject m_HandModel;
        private MarketBubble m_BubbleInHand;
        private GameObject m_GOBubble;

        /// <summary>
        /// Queue of release animations and tray reorders, advanced at the top of Update even while
        /// the card view is shown.
        /// </summary>
        private ActionManager mActionManager;

        public BkHand()
        {
            mActionManager = new ActionManager();
            // Template for the hand; if it is not found, CreateHandObject returns null and no hand
            // is shown.
            m_HandModel = GameObject.Find("Tool/Basket/Hand");
        }

        public void Update()
        {
            // Check if the next actions is ready and activate it if possible 
            // Start the next action in the list if possible ( ie : the actual Action is finished)
            mActionManager.Update();

            // Purging dead items first keeps the rest of the frame from touching items destroyed
            // elsewhere.
            RemoveDestroyedItems();
            
            // In card view the hand neither follows the mouse nor reacts to clicks.
            if (BkBasket.Inst.GetVisuMode() == BkBasket.VisuMode.ShowCard)
                return;

            m_HandPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Places the hand 0.5 below the basket's z, whatever depth ScreenToWorldPoint
            // returned.
            m_HandPos.z = BkBasket.Inst.GetPosition().z - 0.5f;

            if (m_GO != null)
            {
                m_GO.transform.position = m_HandPos;
            }

            //  Logique de main

            // Gestion de fin de drag & drop
            if (!Input.GetButton("Fire1"))
            { // si clic relaché ou drag&drop en collecte
                // Any frame without the button held ends the drag; held items are only dropped on
                // the button-up frame below.
                m_State = State.None;
            }
            else
            { // clic pressé
                //  première frame du Clic
                if (Input.GetButtonDown("Fire1"))
                {
                    // CreateHand picks the tray or cage under the cursor, sets the current column
                    // and may preload the hand with a cage's items, so it has to run before
                    // collection on this frame.
                    CreateHand();

                    m_State = State.MoveAttract;
                    m_StartingClicPos = m_HandPos;
                    m_StartingClicTime = Time.time;
                }

                // Gestion déplacement position de la main
                // remplacement d'un comportement de glissement
                // par un déplacement attractif basé sur la distance parcourue et la durée du clic

                //Mode Glissement simple

                if (m_State == State.MoveOnlyOne)
                {
                    // Moving farther than the model's threshold restarts the timer; staying put
                    // longer than the model's delay switches to attraction.
                    if (Vector3.Distance(m_HandPos, m_StartingClicPos) > BkBasket.Inst.GetCurrentModel().m_AttractionDistThreshold)
                    {
                        m_StartingClicPos = m_HandPos;
                        m_StartingClicTime = Time.time;
                    }
                    else if (Time.time - m_StartingClicTime > BkBasket.Inst.GetCurrentModel().m_AttractionDelay)
                    {
                        m_State = State.MoveAttract;
                    }
                }

                int tv = m_LItem.Count;
                // The bubble is rebuilt only when the number of carried items has changed.
                if (tv != m_ValueInBubble)
                {
                    if (tv == 0)
                    {
                        // With an empty hand, the hand object and its bubble child are hidden.
                        SetHandOnOff(false);
                    }
                    else
                    {
                        if (m_ValueInBubble == 0)
                        {
                            SetHandOnOff(true);
                        }

                        // The displayed value is the count times the column's power of ten, e.g. 3
                        // items at column 2 give 3 * 100 = 300.
                        int intValue = tv * Mathf.RoundToInt(Mathf.Pow(10, m_CurrentColumn));
                        // Ten items form a full group, so the bubble shows the icon of the next
                        // column instead of a number.
                        if (tv == 10)
                        {
                            if (m_BubbleInHand != null)
                                GameObject.Destroy(m_BubbleInHand.gameObject);
                            m_BubbleInHand = MarketBubbleManager.Inst.CreateBubbleIcon(BkBasket.Inst.GetCurrentModel().m_ModelName, m_CurrentColumn + 1, null);
                        }
                        else
                        {
                            // Create text
                            if (m_BubbleInHand != null)
                                GameObject.Destroy(m_BubbleInHand.gameObject);
                            m_BubbleInHand = MarketBubbleManager.Inst.CreateBubbleInt(intValue, BkBasket.Inst.GetCurrentModel().GetColor(), null);
                        }
                        // The bubble is parented to the hand so that SetHandOnOff hides it along
                        // with the hand.
                        m_BubbleInHand.transform.parent = m_GO.transform;
                        m_BubbleInHand.transform.localPosition = m_PosTxtInBubble;
                        m_BubbleInHand.SetLeftSideBubble(false);
                    }

                    m_ValueInBubble = tv;
                }

                /// Ajout Candy - Ex_SubMins
                CollectNewItem(m_HandPos);

                /// Sub - Ex_Sub isole
                DoSubtractItem(m_HandPos);

                // Order matters: items are collected and cancelled first, and then the whole held
                // set, new items included, is moved toward the cursor.
                MoveLItem(m_HandPos);
                if (m_GO != null && m_GO.activeInHierarchy)
                    MoveBubble();

                // Lets the transformation manager react to the hand on every frame the button is
                // held.
                BkLevel.Inst.m_TransfoMgr.DoTransfoFx(this);
            }

            // Button-up frame: the state was already set to None above, and now the held items are
            // given away.
            if (Input.GetButtonUp("Fire1"))
            {
                if (m_LItem.Count > 0)
                {
                    SetHandOnOff(false);
                }
                // Resetting to 0 makes the next press start from an empty bubble count.
                m_ValueInBubble = 0;

                // If the transformation manager consumes the release, ReleaseLItem and the arrow
                // update are both skipped this frame.
                if (BkLevel.Inst.m_TransfoMgr.ReleaseHand(this))
                    return;

                ReleaseLItem();
            }

            UpdateShowArrowSubtract();
        }

        /// <summary>
        /// Clones the hand template under the created-level folder at the given local position and
        /// uniform scale; returns null when no template was found.
        /// </summary>
        public virtual GameObject CreateHandObject(Vector3 _Pos, float _Scale)
        {
            GameObject go = null;
            if (m_HandModel)
            {
                go = GameObject.Instantiate(m_HandModel);
                go.transform.parent = ModelBank.m_CreatedLevelDir.transform;
                // Position
                go.transform.localPosition = _Pos;
                // Scale
                go.transform.localScale = new Vector3(_Scale, _Scale, _Scale);
            }
            return go;
        }

        private void CreateHand()
        {
            if (m_GO == null)
            {
                // The hand is created hidden; Update shows it once it holds items.
                m_GO = CreateHandObject(m_HandPos, 1);
                SetHandOnOff(false);
            }

            // Zero, so the first frame with items shows the hand; Update only re-shows it when the
            // previous count was 0.
            m_ValueInBubble = 0;

            BkTransfo2 transfo = BkLevel.Inst.m_TransfoMgr.FindTransfoInternal(m_HandPos);
            BkTray t;

            // Pressing over an active cage picks up everything inside it, and the hand then works
            // on the first tray of the cage's lower column.
            if (transfo != null && transfo.m_IsOn)
            {
                t = BkLevel.Inst.m_TrayMgr.GetTray(transfo.m_ColumnPowerLow, 0);
                m_LItem.AddRange(transfo.m_LItem);
                // The cage's list is cleared so the items are held by the hand alone.
                transfo.m_LItem.Clear();
            }
            else
            {
                t = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);
            }

            // The starting tray fixes which trays count as compatible, and its column becomes the
            // hand's column.
            m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(t);
            m_CurrentColumn = t.columnPower;
            BkLevel.Inst.m_TransfoMgr.PrepareTransfoFx(t.columnPower);
        }

        /// <summary>
        /// Collects while attracting or while the hand is empty. Each pass of the loop takes at
        /// most one eligible item, from the first compatible tray that has one within
        /// m_CollectionDist of the cursor. The loop repeats until a pass takes nothing, so every
        /// reachable item up to the cap is gathered in one frame.
        /// </summary>
        private void CollectNewItem(Vector3 PosMouse)
        {
            if (m_State == State.MoveAttract || m_LItem.Count < 1)
            {
                // S'il y a aimantation, on essaye d'aller chercher candy par candy (dans chaque compTray)
                bool b = true;
                // With a limit set, the hand and the upper cage together hold at most 10; a cage
                // holding 3 leaves room for 7 in the hand.
                int maxInHandPerTransfo = 10;
                BkTransfo2 t = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(m_CurrentColumn);
                if (t != null)
                {
                    maxInHandPerTransfo -= t.m_LItem.Count;
                }

                while (b)
                {
                    b = false;

                    //MaxInHand
                    if (BkPrefMgr.Inst.m_MaxInHand == BkPrefMgr.MaxInHand.NoLimit || (m_LItem.Count < maxInHandPerTransfo))
                    {
                        foreach (BkTray tr in m_LCompatibleTray)
                        {

                            ItemBase it = tr.itemManager.FindNearest(PosMouse, m_CollectionDist);

                            // Only items with a positive value and no running animation are taken;
                            // negative ones are handled by DoSubtractItem.
                            if (it != null && it.m_Value > 0 && !it.m_IsInAnimation)
                            {
                                SoundMgr.PlaySoundOnCam("Sound/HandCollect");
                                // The item leaves the tray's manager, so the tray no longer holds
                                // it.
                                tr.itemManager.RemoveItem(it);

                                // pour le Relachement ----
                                it.ActivatePhysic(false);
                                it.m_IsInHand = true;

                                if (it is AppleItem)
                                {
                                    (it as AppleItem).SmallTilt(0);
                                }

                                m_LItem.Add(it);

                                b = true;
                                BkBasket.Inst.m_ButtonVisuMode.SetVisible(false);

                                // Restarting from the first tray makes the cap get rechecked
                                // before every pickup.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels one negative tray item against the first held item: both are destroyed, and a
        /// zero-valued copy of the negative item is dropped in the compatible tray nearest its
        /// position. Returns false and changes nothing when the tray item is null or not negative,
        /// or when the hand is empty.
        /// </summary>
        private bool DoSubtract_OneItemSetToZero(ItemBase tib, BkTray tr)
        {
            if (tib != null && tib.m_Value < 0 && m_LItem.Count > 0)
            {
                ItemBase ib2 = tib.CopyToZero(BkBasket.Inst.GetCurrentModel());
                ib2.SetIsInBasket(true);
                ib2.ActivatePhysic(false);
                // mettre Z en fonction de Y
                Vector3 v = ib2.GetLocalPos();
                // Depth follows height, e.g. y = 2 gives z = -0.1 + 0.02 = -0.08.
                v.z = -0.1f + v.y * 0.01f;
                ib2.SetLocalPos(v);
                PlaceItemInTray(ib2, null);
                SoundMgr.PlaySoundOnCam("Sound/SubToZero");

                tib.Destroy();
                tr.itemManager.RemoveItem(tib);

                // The hand pays with its first item, whatever its value.
                m_LItem[0].Destroy();
                m_LItem.RemoveAt(0);
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each compatible tray, tries one cancellation against a negative item near any held
        /// item, and otherwise near the cursor. This allows at most one cancellation per tray per
        /// frame.
        /// </summary>
        private void DoSubtractItem(Vector3 PosMouse)
        {
            if (m_State == State.MoveAttract && m_LItem.Count >= 1)
            {
                foreach (BkTray tr in m_LCompatibleTray)
                {
                    bool b = false;

                    foreach (ItemBase i in m_LItem)
                    {
                        ItemBase tib = tr.itemManager.FindNearest(i.GetPos(), m_CollectionDist);

                        if (DoSubtract_OneItemSetToZero(tib, tr))
                        {
                            b = true;
                            // Leaving the loop at once is required, since the cancellation just
                            // removed an item from the m_LItem list being enumerated.
                            break;
                        }
                    }

                    if (!b)
                    {
                        ItemBase tib = tr.itemManager.FindNearest(PosMouse, m_CollectionDist);

                        // Si item vert -> pelustrage
                        DoSubtract_OneItemSetToZero(tib, tr);
                    }
                }
            }
        }

        /// <summary>
        /// The carry-subtract arrow is hidden every frame. It is shown above the lower cage only
        /// when the basket is open, the last operation was not an addition, the hand holds items
        /// and that cage is on.
        /// </summary>
        private void UpdateShowArrowSubtract()
        {
            GameObject go = BkBasket.Inst.m_ArrowToCarrySubstract;
            go.SetActive(false);
            if (BkBasket.Inst.m_IsOpen && !BkBasket.Inst.m_LastOperationWasAddition
                && m_LItem.Count > 0)
            {
                BkTransfo2 t = BkLevel.Inst.m_TransfoMgr.GetTransfoInf(m_CurrentColumn);

                if (t != null && t.m_IsOn)
                {
                    Vector3 PosCage = t.GetPos();
                    Vector3 PosArrow = go.transform.position;
                    // Only x follows the cage; the arrow keeps its own height and depth.
                    PosArrow.x = PosCage.x;
                    go.SetActive(true);
                    go.transform.position = PosArrow;
                }
            }
        }

        /// <summary>
        /// Keeps the bubble at the average position of the held items plus the fixed offset; does
        /// nothing with an empty hand.
        /// </summary>
        private void MoveBubble()
        {
            if (m_BubbleInHand != null && m_LItem.Count > 0)
            {
                Vector3 v = Vector3.zero;
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    v += m_LItem[i].transform.position;
                }

                v *= 1.0f / m_LItem.Count;

                m_BubbleInHand.transform.position = v + m_PosTxtInBubble;
            }
        }
        /// <summary>
        /// Pulls every held item toward its slot in a dice layout around the cursor, and shakes the
        /// items while the cursor is over a chest. The cursor is snapped onto the nearest
        /// compatible tray unless the transformation manager reports being in a transfo.
        /// </summary>
        public void MoveLItem(Vector3 PosMouse)
        {
            // Update compatibleTray
            BkLevel.Inst.m_TrayMgr.UpdateLCompatibleTray(ref m_LCompatibleTray);

            if (!BkLevel.Inst.m_TransfoMgr.IsInTransfo())
            {
                // On regarde si une colonne est proche
                PosMouse = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, PosMouse);
            }

            bool bInOneChest = BkLevel.Inst.m_TrayMgr.IsInOneChest(PosMouse);
            BkTray chest = BkLevel.Inst.m_TrayMgr.GetChest(0);
            // The spread radius of the dice layout is a quarter of the first chest's inner height.
            float canThresh = (chest.GetGlobalInternMax().y - chest.GetGlobalInternMin().y) * 0.25f;
            for (int i = 0; i < m_LItem.Count; i++)
            {
                Vector3 v = m_LItem[i].m_GO.transform.position;
                // PosInDice returns a Vector2, so its z is dropped and the depth comes only from
                // the -4.1 term.
                Vector3 dest = PosMouse + (Vector3)BkHandFunc.PosInDice(i, m_LItem.Count, canThresh) + new Vector3(0, 0, -4.1f);
                Vector3 delta = dest - v;
                Vector3 posFin;
                // Each frame covers m_HandSpeed * deltaTime of the remaining distance, e.g. 0.25
                // at 60 fps. Below 15 fps that fraction exceeds 1 and would overshoot, so the item
                // snaps to its slot.
                if (m_HandSpeed * Time.deltaTime > 1)
                {
                    posFin = dest;
                }
                else
                {
                    posFin = v + delta * m_HandSpeed * Time.deltaTime;
                }

                m_LItem[i].m_GO.transform.position = posFin;

                if (bInOneChest)
                {
                    m_LItem[i].FX_Shake(Time.time);
                }
            }
        }

        private void ReleaseLItem()
        {
            if (m_LItem.Count > 0)
            {
                CreateReleaseHandAction();
            }
        }

        /// <summary>
        /// Carries tens to the next column: every full ten held items becomes one new item of
        /// _NewColumn, and the rest are released. With 23 items, 20 are destroyed, 3 are dropped
        /// and 2 new items appear at the hand.
        /// </summary>
        public void ChangeHandToSup(int _NewColumn)
        {
            SoundMgr.PlaySoundOnCam("FX/cut", 0.4f);
            // The model type is taken from the total value before any item is removed.
            ItemBase.ModelType modelType = ItemBase.GetModelType(Mathf.Abs(CountValueInHand()));

            int h = CountItemInHand();
            // optimisation possible en fonction du format de colonne à gérer
            int m = h / 10;
            BkTrayMgr.ColumnBase10(m_CurrentColumn);
            BkTrayMgr.ColumnBase10(m_CurrentColumn + 1);
            BkTray tray;

            for (int i = 0; i < m * 10; i++)
            {
                BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
            }

            // The game objects were destroyed above; this drops their list entries.
            m_LItem.RemoveRange(0, m * 10);

            // Releasing clears m_LItem, so the new items below become the hand's only content.
            ReleaseLItem();

            tray = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);
            // With no tray under the hand, no new items are created, but the column still moves
            // up.
            if (tray != null)
            {
                m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(tray);
                for (int i = 0; i < m; i++)
                {
                    ItemBase ib = BkBasket.Inst.GetCurrentModel().CreateItem(ModelBank.m_CreatedItemDir, Vector3.zero, _NewColumn, modelType);

                    ib.transform.position = m_HandPos;
                    ib.ActivatePhysic(false);
                    ib.SetIsInBasket(true);

                    m_LItem.Add(ib);
                }
            }
            m_CurrentColumn += 1;
        }

        /// <summary>
        /// Breaks held items down into the next column. With no hand limit, every held item becomes
        /// ten items of _NewColumn, so 3 held give 30. Otherwise only the first item is broken into
        /// ten, and the others are moved to the lower cage's x and released.
        /// </summary>
        public void ChangeHandToInf(int _NewColumn)
        {
            if (m_LItem.Count == 0)
            {
                return;
            }

            SoundMgr.PlaySoundOnCam("FX/cut", 0.4f);
            // get value in hand
            int count = CountItemInHand();

            // The model type is taken from the total value before the items are destroyed.
            ItemBase.ModelType modelType = ItemBase.GetModelType(Mathf.Abs(CountValueInHand()));

            BkTray cage;
            if (BkPrefMgr.Inst.m_MaxInHand == BkPrefMgr.MaxInHand.NoLimit)
            {
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
                }
                m_LItem.Clear();
            }
            else
            {
                BkBasketFunc.DestroyGameObject(m_LItem[0].m_GO);
                m_LItem.RemoveAt(0);

                Vector3 PosLeftTransfo = BkLevel.Inst.m_TransfoMgr.GetLeftTransfoInf();
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    Vector3 v = m_LItem[i].transform.position;
                    v.x = PosLeftTransfo.x;
                    m_LItem[i].transform.position = v;
                }

                ReleaseLItem();
                // Only the single broken item is replaced by ten.
                count = 1;
            }

            cage = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);
            if (cage != null)
            {
                m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(cage);
                for (int i = 0; i < count; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        ItemBase ib = BkBasket.Inst.GetCurrentModel().CreateItem(ModelBank.m_CreatedItemDir, m_HandPos, _NewColumn, modelType);

                        ib.transform.position = m_HandPos;
                        ib.ActivatePhysic(false);
                        ib.SetIsInBasket(true);

                        m_LItem.Add(ib);
                    }
                }
            }
            // The column moves down even when no tray was found and nothing was created.
            m_CurrentColumn -= 1;
        }

        public void SetLItemScale(float _Sc)
        {
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_LItem[i].m_GO.transform.localScale = new Vector3(_Sc, _Sc, _Sc);
            }
        }

        public void ShowLItem(bool _b)
        {
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_LItem[i].m_GO.SetActive(_b);
            }
        }

        /// <summary>
        /// Has no effect before the hand object exists.
        /// </summary>
        public void SetHandOnOff(bool _b)
        {
            if (m_GO)
            {
                m_GO.SetActive(_b);
            }
        }

        /// <summary>
        /// Sum of the held items' values, as a float.
        /// </summary>
        public float CountValueInHand()
        {
            float nb = 0;
            for (int i = 0; i < m_LItem.Count; i++)
            {
                nb += m_LItem[i].m_Value;
            }

            return nb;
        }

        public int CountItemInHand()
        {
            return m_LItem.Count;
        }

        /// <summary>
        /// Drops items whose isAlive is false, such as those destroyed by a cancellation.
        /// </summary>
        public void RemoveDestroyedItems()
        {
            // check if some items has been destroyed
            m_LItem.RemoveAll((i) => { return !i.isAlive(); });
        }

        /// <summary>
        /// Returns the tray under the position after snapping it to the nearest compatible tray.
        /// </summary>
        private BkTray FindCurrentTray(Vector3 _Pos)
        {
            Vector3 PosFinal = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, _Pos);
            return BkLevel.Inst.m_TrayMgr.FindTray(PosFinal);
        }

        /// <summary>
        /// Hands the item to a tray's item manager and clears its in-hand flag. With a null tray,
        /// the item goes to the compatible tray nearest its own position. The item stays in
        /// m_LItem, so callers must clear it.
        /// </summary>
        public void PlaceItemInTray(ItemBase _ib, BkTray trayItem)
        {
            // Find tray & column
            if (trayItem == null)
            {
                Vector3 pos = _ib.GetPos();
                Vector3 PosFinal = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, pos);
                trayItem = BkLevel.Inst.m_TrayMgr.FindTray(PosFinal);
            }

            trayItem.itemManager.AddItem(_ib);
            _ib.m_IsInHand = false;
        }

        /// <summary>
        /// Drops every held item. Over a chest, all go into that tray and one reorder action is
        /// queued. Elsewhere, each goes to the compatible tray nearest its own position and gets
        /// its own move animation from the hand position. The list is cleared at the end.
        /// </summary>
        private void CreateReleaseHandAction()
        {
            BkTray tray = FindCurrentTray(m_HandPos);

            if (tray is BkTrayChest)
            {
                SoundMgr.PlaySoundOnCam("Sound/HandReleaseInChest", 0.2f);
                int nbItemInHand = m_LItem.Count;
                if (BkBasket.Inst.GetGuideMode() == BkBasket.GuideMode.HelpCarry)
                {
                    int nbItemInTray = tray.itemManager.CountNbItem();
                    // With the carry guide on, a chest that would exceed 9 items, e.g. 6 held plus
                    // 5 inside, is emptied into tray 1 of the same column, and the drop targets
                    // that tray instead.
                    if (nbItemInHand + nbItemInTray > 9)
                    {
                        BkTray newTray = BkLevel.Inst.m_TrayMgr.GetTray(tray.columnPower, 1);
                        for (int i = 0; i < nbItemInTray; i++)
                        {
                            // Index 0 is taken each time because every removal shifts the rest
                            // down.
                            ItemBase item = tray.itemManager.GetItem(0);
                            tray.itemManager.RemoveItem(item);
                            newTray.itemManager.AddItem(item);
                        }
                        tray = newTray;
                    }
                }
                for (int i = 0; i < nbItemInHand; i++)
                {
                    PlaceItemInTray(m_LItem[i], tray);
                }

                ActionReorderTray actionReorder = new ActionReorderTray(tray);
                mActionManager.Add(actionReorder);
            }
            else
            {
                SoundMgr.PlaySoundOnCam("Sound/HandRelease", 0.2f);
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    PlaceItemInTray(m_LItem[i], null);

                    // Anime
                    ActionHandMoveAfterRelease actionlerp = new ActionHandMoveAfterRelease(m_LItem[i], m_HandPos, m_LCompatibleTray);

                    mActionManager.Add(actionlerp);
                }
            }

            m_LItem.Clear();
        }
    }
}
