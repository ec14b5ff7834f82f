/*
 * Models the basket's rectangular trays: BkTrayBase carries answer-check state and empty effect
 * hooks, and BkTray is the slot at one column and line. The outer box is given at construction.
 * The inner box, where items live, is derived in SetItemModel from the current model's separation
 * and item size, so SetItemModel must run before items are created or clamped. Boxes are stored
 * relative to the basket, and the Global getters add the basket position. While the basket is
 * open, each Update pulls items back inside the inner box and in front of the camera, and card
 * mode swaps the items for a card showing the tray's number.
 */
namespace TalreLin.BigNumbers.Core.Basket
{
    using Core.Models;
    using UnityEngine;

    public class BkTrayBase
    {
        public enum AnswerState
        {
            NoAnswerHere,
            WaitForReco,
            WaitForRecoHelp,
            Done,
        }

        public AnswerState m_AnswerState = AnswerState.NoAnswerHere;
        public int m_NbFalseAnswer;

        /// <summary>
        /// Holds the latest card made by CreateCard.
        /// </summary>
        protected UnityEngine.GameObject m_CreatedGOCard;

        /// <summary>
        /// Effect hooks that do nothing here; BkTray and BkTrayChest override them.
        /// </summary>
        virtual public void DoBounceFx()
        {
        }

        virtual public void DoNoNoFx()
        {
        }
    }

    public class BkTray : BkTrayBase
    {
        public GameObject gameObject;

        public readonly ItemManager itemManager;

        private readonly Vector3 posExternalMin;
        private readonly Vector3 posExternalMax;

        public readonly int columnPower;
        public readonly int line;

        /// <summary>
        /// Zero until SetItemModel computes the inner box.
        /// </summary>
        private Vector3 posInternalMin;
        private Vector3 posInternalMax;
        private Vector3 separation;

        public GameObject cardGameObject;

        public bool carryHasAddedTen;
        public bool carryHasBeenUsed;

        protected BkBasket.VisuMode visualizationMode;

        /// <summary>
        /// Smaller side of the inner box, set when CreateTrayQuad builds a quad.
        /// </summary>
        float trayScale = 1.0f;

        public BkTray(Vector3 posExternalMin, Vector3 posExternalMax, int columnPower, int line)
        {
            this.posExternalMin = posExternalMin;
            this.posExternalMax = posExternalMax;
            this.columnPower = columnPower;
            this.line = line;

            // Read from the basket at construction; SetVisuMode changes it later.
            visualizationMode = BkBasket.Inst.GetVisuMode();

            itemManager = new ItemManager();
        }

        public void Update()
        {
            if (BkBasket.Inst.IsOpen())
            {
                ControlPosition();
            }
        }

        /// <summary>
        /// Depth grows with height: y = 3 gives z = -1.97, so higher items sit further back.
        /// BkTrayChest uses -1 as its base instead.
        /// </summary>
        public virtual void SetZFromPos(ref Vector3 Pos)
        {
            Pos.z = -2.0f + Pos.y * 0.01f;
        }

        /// <summary>
        /// Creates |NbSigned| items; the sign picks the model type and puts negative items 2 units
        /// further along z. With _PutInOrder and fewer than ten items, they form a dice pattern
        /// around the inner centre; otherwise they land at random points in the inner box. Each new
        /// item has physics turned off and becomes the counting tutorial's target, and the final
        /// target is the chest clone found by name.
        /// </summary>
        public void CreateItem(int NbSigned, bool _PutInOrder)
        {
            var currentModel = BkBasket.Inst.GetCurrentModel();
            int NbItemToCreate = Mathf.Abs(NbSigned);
            if (TutoManager.Instance != null)
                TutoManager.Instance.m_TutoClicListPosition_Counting.CleanTarget();

            // Half the smaller inner side, used as the dice pattern radius.
            float radiusItem = Mathf.Min(posInternalMax.y - posInternalMin.y, posInternalMax.x - posInternalMin.x) * 0.5f;
            for (int i = 0; i < NbItemToCreate; i++)
            {
                Vector3 P = Vector3.zero;
                if (_PutInOrder && NbItemToCreate < 10)
                {
                    P = BkHandFunc.PosInDice(i, NbItemToCreate, radiusItem);
                    P += new Vector3(0.0f, 0.0f, -4.1f); // little hack to be above the BoardMaterial myBasketBoardMat_position
                    P += (posInternalMax + posInternalMin) * 0.5f;
                }
                else
                {
                    P.x = Random.Range(posInternalMin.x, posInternalMax.x);
                    P.y = Random.Range(posInternalMin.y, posInternalMax.y);
                }

                // z is recomputed from y in both layouts.
                SetZFromPos(ref P);

                if (NbSigned < 0)
                {
                    P.z += 2.0f;
                }

                ItemBase NewModel = currentModel.CreateItem(ModelBank.m_CreatedItemDir, P, columnPower, ItemBase.GetModelType(NbSigned));
                itemManager.AddItem(NewModel);
                if (TutoManager.Instance != null)
                    TutoManager.Instance.m_TutoClicListPosition_Counting.SetTarget(NewModel.transform);
                NewModel.ActivatePhysic(false);
            }
            if (TutoManager.Instance != null)
                TutoManager.Instance.m_TutoClicListPosition_Counting.SetTarget(GameObject.Find("TrayChest(Clone)").transform);
        }

        /// <summary>
        /// Returns a local point on the outer box's left edge, 0.75 below its top and one unit
        /// below its max z; BkTransfo2Mgr places transformers here.
        /// </summary>
        public Vector3 GetTransfoPosition()
        {
            Vector3 V = posExternalMin;
            V.y = posExternalMax.y - 0.75f;
            V.z = posExternalMax.z - 1.0f;
            return V;
        }

        public Vector3 GetLocalExternMin()
        {
            return posExternalMin;
        }

        public Vector3 GetLocalExternMax()
        {
            return posExternalMax;
        }

        public Vector3 GetLocalInternMin()
        {
            return posInternalMin;
        }

        public Vector3 GetLocalInternMax()
        {
            return posInternalMax;
        }

        /// <summary>
        /// The Global getters add the basket's current position to the stored local corners.
        /// </summary>
        public Vector3 GetGlobalInternMin()
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posInternalMin + PBasket;
        }

        public Vector3 GetGlobalInternMax()
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posInternalMax + PBasket;
        }

        public Vector3 GetGlobalExternMin()
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posExternalMin + PBasket;
        }

        public Vector3 GetGlobalExternMax()
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posExternalMax + PBasket;
        }

        public float GetExternWidth()
        {
            return posExternalMax.x - posExternalMin.x;
        }

        public float GetExternHeight()
        {
            return posExternalMax.y - posExternalMin.y;
        }

        public float GetInternWidth()
        {
            return posInternalMax.x - posInternalMin.x;
        }

        public float GetInternHeight()
        {
            return posInternalMax.y - posInternalMin.y;
        }

        /// <summary>
        /// Min edges count as inside and max edges do not; only x and y are tested.
        /// </summary>
        public bool ContainsInGlobalIntern(Vector2 V)
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posInternalMin.x + PBasket.x <= V.x && posInternalMin.y + PBasket.y <= V.y &&
                   posInternalMax.x + PBasket.x > V.x && posInternalMax.y + PBasket.y > V.y;
        }

        public bool ContainsInGlobalExtern(Vector2 V)
        {
            Vector3 PBasket = BkBasket.Inst.GetPosition();
            return posExternalMin.x + PBasket.x <= V.x && posExternalMin.y + PBasket.y <= V.y &&
                   posExternalMax.x + PBasket.x > V.x && posExternalMax.y + PBasket.y > V.y;
        }

        /// <summary>
        /// For a point outside the inner box, x and y are clamped to it separately and z is kept.
        /// </summary>
        public Vector3 FindNearestGlobalInternPos(Vector3 V)
        {
            if (ContainsInGlobalIntern(V))
                return V;

            Vector3 ResPos = V;
            Vector3 G_IntMin = GetGlobalInternMin();
            Vector3 G_IntMax = GetGlobalInternMax();

            if (ResPos.x > G_IntMax.x)
                ResPos.x = G_IntMax.x;
            if (ResPos.x < G_IntMin.x)
                ResPos.x = G_IntMin.x;
            if (ResPos.y > G_IntMax.y)
                ResPos.y = G_IntMax.y;
            if (ResPos.y < G_IntMin.y)
                ResPos.y = G_IntMin.y;

            return ResPos;
        }

        /// <summary>
        /// Drops destroyed items, then for each item not animating it pulls z out of positive
        /// values, keeps z at least one unit beyond the camera's near plane, and clamps the item
        /// into the inner box. The position is written only if something changed. With the camera
        /// at z -10 and a near plane of 0.3, an item at -9.5 moves to -8.7.
        /// </summary>
        public void ControlPosition()
        {
            itemManager.RemoveDestroyedItems();
            int NbItem = itemManager.CountNbItem();
            for (int i = 0; i < NbItem; i++)
            {
                ItemBase LItem = itemManager.GetItem(i);
                if (LItem.m_IsInAnimation == false)
                {
                    Vector3 Pos = LItem.GetPos();
                    bool _ChangePos = false;

                    // trop devant - trop derriere
                    if (Pos.z > 0.0f)
                    {
                        Pos.z = 0.01f;
                        _ChangePos = true;
                    }

                    if (Pos.z < Camera.main.transform.localPosition.z + Camera.main.nearClipPlane + 1.0f)
                    {
                        Pos.z = Camera.main.transform.localPosition.z + Camera.main.nearClipPlane + 1.0f;
                        _ChangePos = true;
                    }

                    // Hors de mon cadre
                    if (!ContainsInGlobalIntern(Pos))
                    {
                        Pos = FindNearestGlobalInternPos(Pos);
                        _ChangePos = true;
                    }

                    if (_ChangePos)
                    {
                        LItem.SetPos(Pos);
                    }
                }
            }
        }

        /// <summary>
        /// Each side of the inner box is inset by half a separation per axis, where separation is
        /// the model's separation at scale one times the outer size, plus the item size. For an
        /// outer width of 4, a separation of 0.1 and items 0.6 wide, the separation is 1.0 and the
        /// inner box is 3 wide.
        /// </summary>
        public virtual void SetItemModel(GameObject _TrayModel)
        {
            Vector3 Separation = BkBasket.Inst.GetCurrentModel().GetSeparationAtScaleOne(columnPower);
            Vector3 ItemSize = BkBasket.Inst.GetCurrentModel().GetItemSize(columnPower);

            separation = Separation;
            separation.x *= posExternalMax.x - posExternalMin.x;
            separation.y *= posExternalMax.y - posExternalMin.y;

            separation.x += ItemSize.x;
            separation.y += ItemSize.y;

            posInternalMin = posExternalMin + separation * 0.5f;
            posInternalMax = posExternalMax - separation * 0.5f;

            gameObject = CreateTrayQuad(_TrayModel, posInternalMin, posInternalMax);
        }

        /// <summary>
        /// Instantiates the model under the level folder, centred on the box at its max z and
        /// scaled square to 1.7 times the smaller side. Without a model it returns null and leaves
        /// trayScale unchanged.
        /// </summary>
        public virtual GameObject CreateTrayQuad(GameObject _TrayModel, Vector3 _PMin, Vector3 _PMax)
        {
            GameObject quad = null;
            if (_TrayModel)
            {
                quad = GameObject.Instantiate(_TrayModel) as GameObject;
                quad.transform.parent = ModelBank.m_CreatedLevelDir.transform;

                Vector3 pos = (_PMax + _PMin) * 0.5f;
                pos.z = _PMax.z;
                quad.transform.localPosition = pos;

                float width = _PMax.x - _PMin.x;
                float height = _PMax.y - _PMin.y;

                trayScale = Mathf.Min(width, height);
                Vector3 scale = new Vector3(trayScale * 1.7f, trayScale * 1.7f, 1);
                quad.transform.localScale = scale;
            }
            return quad;
        }

        /// <summary>
        /// Element mode shows this tray's and the hand's items and destroys any card. Card mode
        /// hides the items and shows a number: the level's original number for this cell during an
        /// addition, otherwise the signed item count. It then hides the quad's grill child, so the
        /// quad must exist.
        /// </summary>
        public virtual void SetVisuMode(BkBasket.VisuMode _ST)
        {
            visualizationMode = _ST;

            if (visualizationMode == BkBasket.VisuMode.ShowElt)
            {
                itemManager.ShowLItem(true);
                BkLevel.Inst.m_Hand.ShowLItem(true);
                if (cardGameObject != null)
                    Object.Destroy(cardGameObject);
                cardGameObject = null;
            }
            else
            {
                itemManager.ShowLItem(false);
                int _PreviousNb;
                if (BkBasket.Inst.CurrentIsAddition())
                    _PreviousNb = BkLevel.Inst.GetOriginalNumber(columnPower, line, false);
                else
                    _PreviousNb = itemManager.CountNbItemSigned();

                cardGameObject = CreateCard(_PreviousNb);
                gameObject.transform.Find("grill").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Nonnegative numbers get a white card, and negative ones a black card showing the
        /// magnitude. The card is square, twice the smaller inner side, and centred on the inner
        /// box, so a 2 by 3 box gives a 4 by 4 card.
        /// </summary>
        public GameObject CreateCard(int NbSigned)
        {
            var model = BkBasket.Inst.GetCurrentModel();
            Color VeryLightVersionOfProduct = model.GetColorLight();

            GameObject Card;
            if (NbSigned >= 0)
            {
                Card = CardManager.Inst.CreateWhiteCard(NbSigned, VeryLightVersionOfProduct, true);
            }
            else
            {
                Card = CardManager.Inst.CreateBlackCard(-NbSigned, VeryLightVersionOfProduct, true);
            }


            //----------------------
            Vector3 IntMin = GetGlobalInternMin();
            Vector3 IntMax = GetGlobalInternMax();
            Vector3 Sc = IntMax - IntMin;
            Sc.x = Sc.y = Mathf.Min(Sc.x, Sc.y) * 2.0f;
            Sc.z = 1.0f;
            Vector3 LevelOffset = (IntMin + IntMax) * 0.5f;
            LevelOffset.z = IntMax.z - 1.00f; //on est legerement au dessus du cadre

            Card.transform.position = LevelOffset;
            Card.transform.localScale = Sc;

            //----------------------
            if (BkBasket.Inst.GetVisuMode() == BkBasket.VisuMode.ShowCard && this is not BkTrayChest)
            {
                // In card mode, only plain trays hide the card's fnd_card_pos child; chests keep
                // it.
                Card.transform.Find("fnd_card_pos").gameObject.SetActive(false);
            }

            m_CreatedGOCard = Card;
            return Card;
        }

        public void ChangeCardTo(int _Num2)
        {
            Color VeryLightVersionOfProduct = BkBasket.Inst.GetCurrentModel().GetColorLight();
            // The new card is built before the old one is destroyed, then takes its place.
            GameObject NewCard = CreateCard(_Num2);

            Object.Destroy(cardGameObject);
            cardGameObject = NewCard;
        }

        /// <summary>
        /// Only trays showing a card react, and the card must have an AutoBounce in its children;
        /// DoNoNoFx below works the same way.
        /// </summary>
        public override void DoBounceFx()
        {
            if (cardGameObject)
            {
                AutoBounce Bounce = cardGameObject.GetComponentInChildren<AutoBounce>();
                Bounce.StartBounce();
            }
        }

        public override void DoNoNoFx()
        {
            if (cardGameObject)
            {
                AutoBounce Bounce = cardGameObject.GetComponentInChildren<AutoBounce>();
                Bounce.StartNoNo();
            }
        }
    }
}
