/*
 * A map shop building that shows either a built or an under-construction sprite depending on
 * whether it is open or closed. It also shows two icons on a market bubble and raises OnClicked
 * when touched. Start fills in unassigned references by searching children by name and hooks the
 * touch event. Once the game has started, Update compares state and icons with their last applied
 * copies and reapplies them when they differ; OnEnable also reapplies the state.
 */
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapShop : MonoBehaviour
    {
        public delegate void MapShopEvent(MapShop shop);
        public event MapShopEvent OnClicked, OnShown, OnHidden;

        [SerializeField]
        private SpriteRenderer built;

        [SerializeField]
        private SpriteRenderer inProgress;

        [SerializeField]
        private Touchable touchable;

        [SerializeField]
        private Transform bubbleContainer;

        [SerializeField]
        private ScTreasure.StageChoice stage;

        [SerializeField]
        private MarketDeal.Dealer dealer;

        [SerializeField]
        private MarketBubbleManager.IconEnum icon1;

        /// <summary>
        /// Last icon pushed to the bubble; it stays different from icon1 until UpdateIcon finds a
        /// bubble to apply it to.
        /// </summary>
        [SerializeField]
        private MarketBubbleManager.IconEnum icon1Old;

        [SerializeField]
        private MarketBubbleManager.IconEnum icon2;

        [SerializeField]
        private MarketBubbleManager.IconEnum icon2Old;

        [SerializeField]
        private ShopState state;

        /// <summary>
        /// Last state applied to the sprites; Update reapplies whenever state differs from it.
        /// </summary>
        [SerializeField]
        private ShopState stateOld;

        [SerializeField]
        private Vector3 focusInStage;

        public Transform BubbleContainer { get { return bubbleContainer; } }

        public ScTreasure.StageChoice Stage { get { return stage; } }

        public MarketBubbleManager.IconEnum Icon
        {
            get { return icon1; }
            set { icon1 = value; }
        }

        public MarketBubbleManager.IconEnum GetIcon2()
        {
            return icon2;
        }

        public ShopState State { get { return state; } set { state = value; } }

        public MarketDeal.Dealer Dealer { get { return dealer; } set { dealer = value; } }

        public Vector3 FocusInStage { get { return focusInStage; } }

        public void Start()
        {
            // Each reference falls back to a child lookup only when it was not assigned in the
            // inspector. Inactive children are included so a hidden Built or InProgress object is
            // still found.
            touchable = touchable ? touchable : GetComponentInChildren<Touchable>();
            touchable.OnTouchUpEvent += OnClickedHandler;
            bubbleContainer = bubbleContainer ? bubbleContainer : FindChild("BubbleContainer", true);
            built = built ? built : FindChild("Built", true).GetComponentInChildren<SpriteRenderer>(true);
            inProgress = inProgress ? inProgress : FindChild("InProgress", true).GetComponentInChildren<SpriteRenderer>(true);
            UpdateState(state);
        }

        public void Update()
        {
            if (!ScTreasure.Inst.m_GameIsStarted)
            {
                return;
            }

            if (state != stateOld)
            {
                UpdateState();
            }
            if (icon1 != icon1Old || icon2 != icon2Old)
            {
                UpdateIcon();
            }
        }

        /// <summary>
        /// The applied icons are recorded only when a MarketBubble exists under the container, so a
        /// change is retried every frame until a bubble appears.
        /// </summary>
        private void UpdateIcon()
        {
            if (bubbleContainer.GetComponentInChildren<MarketBubble>())
            {
                bubbleContainer.GetComponentInChildren<MarketBubble>().SetIcon1(icon1);
                bubbleContainer.GetComponentInChildren<MarketBubble>().SetIcon2(icon2);
                icon1Old = icon1;
                icon2Old = icon2;
            }
        }

        public void UpdateState(ShopState state)
        {
            this.state = state;
            UpdateState();
        }

        /// <summary>
        /// Open shows the built sprite and hides the in-progress one; Closed does the reverse. The
        /// null checks matter because Unity runs OnEnable before Start, when unassigned references
        /// are not yet resolved.
        /// </summary>
        private void UpdateState()
        {
            if (state == ShopState.Open)
            {
                if (built && !built.gameObject.activeInHierarchy)
                {
                    built.gameObject.SetActive(true);
                }
                if (inProgress && inProgress.gameObject.activeInHierarchy)
                {
                    inProgress.gameObject.SetActive(false);
                }
            }
            else if (state == ShopState.Closed)
            {
                if (built && built.gameObject.activeInHierarchy)
                {
                    built.gameObject.SetActive(false);
                }
                if (inProgress && !inProgress.gameObject.activeInHierarchy)
                {
                    inProgress.gameObject.SetActive(true);
                }
            }
            stateOld = state;
        }

        private void OnClickedHandler(Touchable touchable)
        {
            if (OnClicked != null)
            {
                OnClicked(this);
            }
        }

        /// <summary>
        /// Returns the first transform, this one included, whose name matches exactly, or null.
        /// </summary>
        private Transform FindChild(string name, bool includeInactive)
        {
            foreach (Transform el in GetComponentsInChildren<Transform>(includeInactive))
            {
                if (el.name == name)
                {
                    return el;
                }
            }
            return null;
        }

        public void OnEnable()
        {
            UpdateState(state);
        }

        public MapSubStage GetMapSubStage()
        {
            // Starts at the parent, so a MapSubStage on the shop itself is not returned. It yields
            // the nearest ancestor that has one, or null.
            for (Transform t = transform.parent; t; t = t.parent)
            {
                if (t.GetComponent<MapSubStage>())
                    return t.GetComponent<MapSubStage>();
            }
            return null;
        }

        public enum ShopState
        {
            Open, Closed
        }
    }
}
