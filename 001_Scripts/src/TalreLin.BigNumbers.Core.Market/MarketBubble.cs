/*
 * Drives one tappable market bubble that shows up to two numbers and two icons or model icons, and
 * is dimmed when its deal is not possible. A creator fills it through the Set methods right after
 * cloning it. Start then gathers every child sprite and text, pads single-character texts, resets
 * the bubble to the available look and records its local position as the anchor. Each Update
 * restores that anchor, clamps the bubble horizontally to the camera view when it must stay on
 * screen, and swaps the label to match. OnTouchUp reads the resulting out-of-screen and
 * availability flags to accept the deal, speak the number or decline.
 */
using TalreLin.BigNumbers.Core.Animation;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.UI;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;
using System;
using TalreLin.BigNumbers.Core.Graphics;

namespace TalreLin.BigNumbers.Core.Market
    {
    public class MarketBubble : Touchable
        {
        public delegate void MktBubbleEvent(MarketBubble bubble);

        [SerializeField]
        private bool centerCollider = true;
        /// <summary>
        /// Cooldown in seconds between accepted clicks. Since m_LastTimeClic starts at 0, with the
        /// default of 3 no click is accepted until Time.time passes 3.
        /// </summary>
        public float m_WaitAfterClic = 3f;
        private bool m_DealIsPossible = true;
        /// <summary>
        /// Both deactivated colours are white with alpha 100 of 255; sprites take the whole colour,
        /// texts only its alpha.
        /// </summary>
        private static Color m_BubbleDeactivatedColor = new Color32(0xFF, 0xFF, 0xFF, 100);
        private static Color m_BubbleTextDeactivatedColor = new Color32(0xFF, 0xFF, 0xFF, 100);
        /// <summary>
        /// Empty until Start fills them, so SetDealPossible called before Start only records the
        /// flag.
        /// </summary>
        private SpriteRenderer[] m_bubbleSprites = new SpriteRenderer[0];
        private TextMesh[] m_bubbleTextMeshes = new TextMesh[0];
        public bool m_BubbleAlwaysOnScreen = true;
        /// <summary>
        /// Anchor local position captured in Start; Update rewrites localPosition from it every
        /// frame, so clamping never accumulates across frames.
        /// </summary>
        private Vector3 m_LocalPos;
        private System.Action m_Action;
        /// <summary>
        /// Set by Update when the bubble was clamped to a screen edge; read by the next Update to
        /// push it back in z, and by OnTouchUp to ignore taps.
        /// </summary>
        private bool m_BubbleIsOutOfScreen = false;
        private float m_LastTimeClic = 0f;

        [SerializeField]
        private GameObject m_TextBull;
        [SerializeField]
        private GameObject m_TextNullWithoutLink;
        [SerializeField]
        protected TextMesh m_TextNum1;
        [SerializeField]
        private GameObject m_Icon1;
        [SerializeField]
        private TextMesh m_TextNum2;
        [SerializeField]
        private GameObject m_Icon2;
        private GameObject m_GOModel1;
        private GameObject m_GOModel2;
        private Levitator m_Levitator;

        public bool m_BlockLevitator = false;

        public MarketBubbleManager.IconEnum IconEnum1 { get { return m_IconEnum1; } }
        public MarketBubbleManager.IconEnum IconEnum2 { get { return m_IconEnum2; } }

        public Models.Model ModelName1 { get { return m_ModelName1; } }
        public Models.Model ModelName2 { get { return m_ModelName2; } }

        private MarketBubbleManager.IconEnum m_IconEnum1 = MarketBubbleManager.IconEnum.Tree;
        private MarketBubbleManager.IconEnum m_IconEnum2 = MarketBubbleManager.IconEnum.Tree;

        private Models.Model m_ModelName1 = Models.Model.Apple;
        private Models.Model m_ModelName2 = Models.Model.Apple;

        public event MktBubbleEvent OnClick;

        /// <summary>
        /// Runs before the first Update, after the manager's Set calls, so SetDealPossible(true)
        /// here resets every sprite to white and every text alpha to 1 while keeping any text RGB
        /// chosen earlier.
        /// </summary>
        public virtual void Start()
            {
            m_bubbleSprites = GetComponentsInChildren<SpriteRenderer>(true);
            m_bubbleTextMeshes = GetComponentsInChildren<TextMesh>(true);

            foreach (TextMesh tm in m_bubbleTextMeshes)
                {
                CheckSpaces(tm);
                }

            m_Levitator = GetComponent<Levitator>();
            this.SetDealPossible(true);
            m_LocalPos = this.transform.localPosition;
            }

        public virtual void Update()
            {

            // The Levitator is looked up again while it is missing. When present it is off if
            // blocked, and otherwise on only while the deal is possible.
            m_Levitator = m_Levitator ? m_Levitator : GetComponent<Levitator>();
            if (m_Levitator == true)
                {
                if (m_BlockLevitator == true)
                    {
                    m_Levitator.enabled = false;
                    }
                else
                    {
                    m_Levitator.enabled = m_DealIsPossible;
                    }
                }

            if (m_BubbleAlwaysOnScreen == true)
                {
                Vector3 aLocalPos = m_LocalPos;

                // Uses last frame's flag: a clamped bubble moves 3 units back in local z and its
                // collider centre moves +3 to compensate.
                if (m_BubbleIsOutOfScreen == true)
                    {
                    aLocalPos.z = aLocalPos.z + -3f;
                    this.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 3f);
                    }
                else
                    {
                    this.GetComponent<BoxCollider>().center = Vector3.zero;
                    }

                this.transform.localPosition = aLocalPos;
                // Recomputed below from the current screen position.
                m_BubbleIsOutOfScreen = false;

                Vector3 aPos = this.transform.position;
                Vector3 aPosS = Camera.main.WorldToScreenPoint(aPos);
                m_TextNullWithoutLink.SetActive(false);
                m_TextBull.SetActive(true);


                // Clamp screen x to [0, Screen.width]; e.g. a bubble projected at x = 1100 on a
                // 1024-wide screen is pinned to 1024 and flagged.
                if (aPosS.x > Screen.width)
                    {
                    aPosS.x = Screen.width;
                    m_BubbleIsOutOfScreen = true;
                    }

                if (aPosS.x < 0)
                    {
                    aPosS.x = 0;
                    m_BubbleIsOutOfScreen = true;
                    }

                // Only an available deal is moved to the clamped x and gets the alternate label
                // while clamped. An unavailable one stays at its anchor but is still flagged, so
                // taps on it are ignored.
                if (m_DealIsPossible)
                    {
                    aPos.x = Camera.main.ScreenToWorldPoint(aPosS).x;
                    this.transform.position = aPos;
                    m_TextNullWithoutLink.SetActive(m_BubbleIsOutOfScreen);
                    m_TextBull.SetActive(!m_BubbleIsOutOfScreen);
                    }
                }
            else
                {
                // Without on-screen keeping, the collider is recentred (unless centerCollider is
                // off), the anchor is restored and the default label is shown.
                if (centerCollider)
                    GetComponentInChildren<BoxCollider>().center = Vector3.zero;
                this.transform.localPosition = m_LocalPos;
                if (!this.m_TextBull.activeInHierarchy)
                    {
                    this.m_TextBull.SetActive(true);
                    }
                if (this.m_TextNullWithoutLink.activeInHierarchy)
                    {
                    this.m_TextNullWithoutLink.SetActive(false);
                    }
                }

            }

        public void SetAction(System.Action _Act)
            {
            m_Action = _Act;
            }

        /// <summary>
        /// Sprites take white or the dim colour, while texts keep their RGB and change only alpha;
        /// e.g. a red number stays red but drops to alpha 100/255 when dimmed.
        /// </summary>
        public void SetDealPossible(bool _b)
            {
            m_DealIsPossible = _b;
            foreach (SpriteRenderer sprite in m_bubbleSprites)
                {
                if (sprite != null)
                    {
                    sprite.color = _b ? Color.white : m_BubbleDeactivatedColor;
                    }
                }

            foreach (TextMesh text in m_bubbleTextMeshes)
                {
                if (text != null)
                    {
                    Color color = text.color;
                    color.a = _b ? 1f : m_BubbleTextDeactivatedColor.a;
                    text.color = color;
                    }
                }
            }

        /// <summary>
        /// Writes the number and pads one-digit values; e.g. 7 becomes "7 ".
        /// </summary>
        public virtual void SetInt1(int _Num1)
            {
            m_TextNum1.text = _Num1.ToString();
            CheckSpaces(m_TextNum1);
            }

        public void SetInt2(int _Num1)
            {
            m_TextNum2.text = _Num1.ToString();
            CheckSpaces(m_TextNum2);
            }

        public void SetColor1(Color _Col)
            {
            m_TextNum1.color = _Col;
            }

        public void SetColor2(Color _Col)
            {
            m_TextNum2.color = _Col;
            }

        /// <summary>
        /// Clones the icon template named by _Icon and gives it the current icon's parent, position
        /// and scale. It then destroys the old icon and keeps the clone in the slot, so a later
        /// call replaces it in turn.
        /// </summary>
        public void SetIcon1(MarketBubbleManager.IconEnum _Icon)
            {
            var GO = MarketBubbleManager.Inst.InstantiateIcon(_Icon);
            GO.transform.parent = m_Icon1.transform.parent;
            GO.transform.localPosition = m_Icon1.transform.localPosition;
            GO.transform.localScale = m_Icon1.transform.localScale;
            Destroy(m_Icon1);
            m_Icon1 = GO;
            m_IconEnum1 = _Icon;
            }

        public void SetIcon2(MarketBubbleManager.IconEnum _Icon)
            {
            var GO = MarketBubbleManager.Inst.InstantiateIcon(_Icon);
            GO.transform.parent = m_Icon2.transform.parent;
            GO.transform.localPosition = m_Icon2.transform.localPosition;
            GO.transform.localScale = m_Icon2.transform.localScale;
            Destroy(m_Icon2);
            m_Icon2 = GO;
            m_IconEnum2 = _Icon;
            }

        /// <summary>
        /// Records the model, tints the first number with the model's colour, and places the
        /// model's icon for _Column where the first icon sits before destroying that icon. The tint
        /// overrides any earlier SetColor1.
        /// </summary>
        public void SetModel1(Model _ModelName, int _Column = 0)
            {
            m_ModelName1 = _ModelName;
            var model = ModelBank.GetModel(_ModelName);
            if (m_TextNum1 != null)
                {
                m_TextNum1.color = model.GetColor();
                }
            m_GOModel1 = model.CreateIcon(_Column);
            m_GOModel1.transform.parent = m_Icon1.transform.parent;
            m_GOModel1.transform.localPosition = m_Icon1.transform.localPosition;
            m_GOModel1.transform.localScale = m_Icon1.transform.localScale;
            Destroy(m_Icon1);
            }

        public void SetModel2(Model _ModelName)
            {
            m_ModelName2 = _ModelName;
            var model = ModelBank.GetModel(_ModelName);
            if (m_TextNum2 != null)
                {
                m_TextNum2.color = model.GetColor();
                }
            m_GOModel2 = model.CreateIcon(0);
            m_GOModel2.transform.parent = m_Icon2.transform.parent;
            m_GOModel2.transform.localPosition = m_Icon2.transform.localPosition;
            m_GOModel2.transform.localScale = m_Icon2.transform.localScale;
            Destroy(m_Icon2);
            }

        /// <summary>
        /// The click animation runs on every touch. A clamped bubble ignores the tap apart from the
        /// event at the end. An available deal plays the accept sound (except at stage 0) and, once
        /// past the cooldown, runs m_Action and then OnClick. An unavailable one speaks its first
        /// number or plays the decline sound.
        /// </summary>
        public override void OnTouchUp()
            {
            var animator = this.GetComponentInChildren<Animator>();
            if (animator)
                animator.SetTrigger("DoClic");
            if (m_BubbleIsOutOfScreen == false)
                {
                if (m_DealIsPossible)
                    {
                    if ((int)ScTreasure.Inst.GetCurrentStage() != 0)
                        {
                        SoundMgr.PlaySoundOnCam("Sound/BubbleAcceptDeal", 0.4f);
                        }

                    if (Time.time > m_LastTimeClic + m_WaitAfterClic)
                        {
                        if (m_Action != null)
                            {
                            m_Action();
                            }

                        if (OnClick != null)
                            {
                            OnClick(this);
                            }
                        m_LastTimeClic = Time.time;
                        }
                    }
                else
                    {
                    int aResult = 0;
                    // Padding added by CheckSpaces does not block parsing, since int.TryParse
                    // allows trailing whitespace; e.g. "7 " gives 7. Non-numeric text falls
                    // through to the decline sound.
                    if (m_TextNum1 != null && int.TryParse(m_TextNum1.text, out aResult))
                        {
                        App.ProfileContextManager.Instance.NumberSentenceToSpeechPlayer.PlayNumber(aResult, VALROVIA.NumberSentenceToSpeech.Option.BASE, null);
                        }
                    else
                        {
                        SoundMgr.PlaySoundOnCam("Sound/BubbleDeclineDeal", 0.4f);
                        }
                    }
                }

            FireTouchUpEvent();
            }

        #region Maths

        /// <summary>
        /// Trims trailing spaces, then pads a single-character text with one space: "7" becomes "7
        /// ", "12  " becomes "12", and an empty text stays empty.
        /// </summary>
        private void CheckSpaces(TextMesh _TextMesh)
            {
            string aText = _TextMesh.text;
            aText = aText.TrimEnd(' ');
            if (aText.Length == 1)
                {
                aText += " ";
                }

            _TextMesh.text = aText;
            }

        #endregion Maths

        private void SetLeftSide_LL(GameObject GO)
            {
            if (GO)
                {
                Vector3 aSca = GO.transform.localScale;
                aSca.x = -aSca.x;
                GO.transform.localScale = aSca;
                }
            }

        private void SetLeftSide_Pos_LL(GameObject GO)
            {
            if (GO)
                {
                Vector3 aPos = GO.transform.localPosition;
                aPos.x = -aPos.x;
                GO.transform.localPosition = aPos;
                }
            }

        /// <summary>
        /// Mirrors the bubble by negating its x scale, then negates the x scale of each number and
        /// icon again so they are not shown reversed. For model icons the first child is flipped
        /// instead, and with _ChangePosOfIcon its local x is mirrored too.
        /// </summary>
        public void SetLeftSideBubble(bool _ChangePosOfIcon = false)
            {
            Vector3 aSca = this.transform.localScale;
            aSca.x = -aSca.x;
            this.transform.localScale = aSca;

            if (m_TextNum1)
                {
                SetLeftSide_LL(m_TextNum1.gameObject);
                }

            if (m_TextNum2)
                {
                SetLeftSide_LL(m_TextNum2.gameObject);
                }

            if (m_Icon1)
                {
                SetLeftSide_LL(m_Icon1);
                }

            if (m_Icon2)
                {
                SetLeftSide_LL(m_Icon2);
                } if (m_GOModel1)
                {
                Transform atf = m_GOModel1.transform.GetChild(0);
                if (atf)
                    {
                    SetLeftSide_LL(atf.gameObject);
                    if (_ChangePosOfIcon)
                        {
                        SetLeftSide_Pos_LL(atf.gameObject);
                        }
                    }
                else
                    {
                    SetLeftSide_LL(m_GOModel1);
                    }
                }

            if (m_GOModel2)
                {
                Transform atf = m_GOModel2.transform.GetChild(0);
                if (atf)
                    {
                    SetLeftSide_LL(atf.gameObject);
                    if (_ChangePosOfIcon)
                        {
                        SetLeftSide_Pos_LL(atf.gameObject);
                        }
                    }
                else
                    {
                    SetLeftSide_LL(m_GOModel2);
                    }
                }
            }
        }
    }
